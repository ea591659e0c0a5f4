/*
 * Runs as a Windows service that keeps one external program running. OnStart reads the program's
 * path from the registry and fails the start if the read throws or the path is empty; otherwise it
 * launches a long-running watcher task. The watcher starts the program whenever none is running or
 * the last one has exited, and checks again every five seconds. OnStop cancels the shared token,
 * waits for the watcher to end, then kills any live process. The process handle, path and token
 * source are fields shared by the service thread and the watcher, so OnStart must succeed before
 * OnStop runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.PlatformComm.Hosts
{
    /// <summary>
    /// Service controller for the PlatformComm service
    /// </summary>
    public class PlatcommServiceController : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Delay between checking that the process is alive
        /// </summary>
        private const int WatcherDelay = 5000;

        /// <summary>
        /// Timeout after issuing the kill command to the process
        /// </summary>
        private const int ShutdownTimeout = 5000;

        /// <summary>
        /// This field is null before the first start and after a failed start. The watcher writes
        /// it, and OnStop reads it only after the watcher has ended.
        /// </summary>
        private Process _platcommProcess;

        private CancellationTokenSource _cancellationTokenSource;

        private string _platcommPath;

        private Task _watcherTask;

        private readonly ILog _logger;

        public PlatcommServiceController(string[] args)
        {
            ServiceName = "PlatcommStarterService";
            _logger = LogManager.Logger;
        }

        /// <summary>
        /// Called when the service is started.
        /// </summary>
        /// <param name="args">Command-line arguments</param>
        protected override void OnStart(string[] args)
        {
            _logger.Info("Starting Platcomm Service");
            _platcommPath = null;
            using (var regSettings = new RegistrySettings(RegistrySettings.RootPath, false))
            {
                try
                {
                    _platcommPath = regSettings.ReadStringValue("0005D4DF-695D-0777-BD0D-967C4D8B6976", "TargetExePath");
                }
                catch (Exception ex)
                {
                    _logger.Fatal("Error while getting platcomm exe path from registry: {0}", ex.Message);
                    // Rethrowing makes the service start fail, so the watcher is never launched
                    // without a path.
                    throw;
                }
            }
            if (string.IsNullOrEmpty(_platcommPath))
            {
                _logger.Fatal("Platcomm process path empty");
                throw new InvalidDataException("Platcomm process path empty");
            }
            _logger.Trace("Platcomm exe path: {0}", _platcommPath);
            _cancellationTokenSource = new CancellationTokenSource();

            // LongRunning asks for a dedicated thread, because the watcher blocks in Thread.Sleep
            // for the service's whole life. The token only prevents a start that was already
            // cancelled, so the loop checks for cancellation itself.
            _watcherTask = Task.Factory.StartNew(PlatcommWatcher,
                                                           _cancellationTokenSource.Token,
                                                           TaskCreationOptions.LongRunning,
                                                           TaskScheduler.Default);
        }

        /// <summary>
        /// Called when the service is stopped.
        /// </summary>
        protected override void OnStop()
        {
            _logger.Info("Stopping Platcomm Service.");
            _cancellationTokenSource.Cancel();
            // The watcher must finish before the kill, or it could start a new process right after
            // the old one is stopped.
            _watcherTask.Wait();
            if (_platcommProcess != null && !_platcommProcess.HasExited)
            {
                _platcommProcess.Kill();
                
                // Kill does not wait for the process to end, so this call waits up to
                // ShutdownTimeout milliseconds. On timeout only a warning is logged.
                if (_platcommProcess.WaitForExit(ShutdownTimeout))
                {
                    _logger.Trace("Platcomm Service has stopped.");
                }
                else
                {
                    _logger.Warn("Platcomm Service did not stop within timeout.");
                }
            }
        }

        private void PlatcommWatcher()
        {
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                if (_platcommProcess == null || _platcommProcess.HasExited)
                {
                    _logger.Trace("Starting Platcomm [{0}]", _platcommPath);
                    // Process.Start returns null when no new process is started, and throws when
                    // the program is missing or cannot start; either is logged and the loop tries
                    // again after the delay.
                    try
                    {
                        _platcommProcess = Process.Start(_platcommPath);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error while starting platcomm: {0}", ex.Message);
                        _platcommProcess = null;
                    }
                    if (_platcommProcess == null)
                    {
                        _logger.Error("Failed to start platcomm");
                    }
                    else
                    {
                        _logger.Trace("PID: {0}", _platcommProcess.Id);
                    }
                }
                // The delay is split into 5000 / 100 = 50 sleeps of 100 ms, so a stop request is
                // noticed within about 100 ms instead of up to five seconds.
                for (var i = 0; i < WatcherDelay / 100; i++)
                {
                    Thread.Sleep(100);
                    if (_cancellationTokenSource.IsCancellationRequested)
                        return;
                }
            }
        }
    }
}
