/*
 * Makes sure the external PlatComm process is up by starting its exe and then polling a named lock
 * until it reports locked. EnsureExists runs under Sync.ExecuteEnsuringNotDisposed. On Windows CE
 * it only waits for that lock. Elsewhere it first looks up the exe path in registry settings, then
 * LaunchTargetExe holds a launcher lock, skips the start if the lock already reports locked,
 * starts the exe from its own folder and waits. The wait time is read once from the registry, with
 * a platform default.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Settings;
using Environment = System.Environment;

namespace Velledex.PlatformComm.Interfaces
{
    /// <summary>
    /// This component provides ability to launch and init PlatComm EXE
    /// </summary>
    public class PlatCommLauncher : DisposableResourceBase, IPlatCommLauncher
    {
        #region Constants

        /// <summary>
        /// 30 seconds on Windows CE and 20 elsewhere; passed as the default to the registry read
        /// and also used when that read throws.
        /// </summary>
        private static readonly int DefaultLaunchTimeoutSecs = Environment.OSVersion.Platform == PlatformID.WinCE ? 30 : 20;

        private const string PlatCommServiceId = "0005D4DF-695D-0777-BD0D-967C4D8B6976";
        private const string LauncherMutexName = "PlatComm.Launcher.A6A195BC-A733-437E-AF5A-1A476FDB7939";
        /// <summary>
        /// EnsureExists treats a locked state under this name as proof that startup has finished.
        /// </summary>
        public const string PlatCommInitializedMutexName = "PlatComm.Initialized.B8432B95-5567-4335-8756-D761E5AC6051";

        /// <summary>
        /// Poll interval; with a 20 second timeout the lock is checked about 21 times before the
        /// wait gives up.
        /// </summary>
        private const int LaunchExpectationDelayMsecs = 1000;

        #endregion

        #region Fields

        /// <summary>
        /// Null until the first non-CE EnsureExists call reads it, then reused by later calls.
        /// </summary>
        private string _targetExePath;
        private readonly int _launchTimeoutSecs;

        #endregion

        #region Constructors

        public PlatCommLauncher()
        {
            Sync.FinishInitialization();

            // Read only here, so registry changes made after construction are not seen by this
            // instance.
            _launchTimeoutSecs = GetLaunchTimeoutFromRegistry();
        }

        #endregion

        #region IPlatCommLauncher Members

        public void EnsureExists()
        {
            Sync.ExecuteEnsuringNotDisposed(() =>
                {
                    // On Windows CE nothing is started; the call only waits and throws once the
                    // timeout passes.
                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        WaitForInitialization();
                        return;
                    }

                    if (_targetExePath == null)
                    {
                        using (var registrySettings = new RegistrySettings(RegistrySettings.RootPath, false))
                        {
                            _targetExePath = registrySettings.ReadStringValue(PlatCommServiceId, "TargetExePath");
                        }

                        // Runs only on the call that reads the path.
                        if (!File.Exists(_targetExePath))
                        {
                            throw new InvalidOperationException("The target exe is not found");
                        }
                    }

                    LaunchTargetExe();
                });
        }

        #endregion

        #region Overridden

        /// <summary>
        /// This method handles disposing of component
        /// </summary>
        protected override void HandleDisposing()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Launches target application
        /// </summary>
        private void LaunchTargetExe()
        {
            string currentDirectory;
            // The using block keeps the lock through the check, start and wait, and disposes it on
            // every exit, including exceptions.
            using (var launchMutex = NamedLock.Create(LauncherMutexName))
            {
                // check whether second instance
                if (NamedLock.IsLocked(PlatCommInitializedMutexName))
                {
                    // Already initialized: returns without starting the exe or waiting.
                    return;
                }

                // memorize current directory
                currentDirectory = Directory.GetCurrentDirectory();

                // set target directory
                Directory.SetCurrentDirectory(Path.GetDirectoryName(_targetExePath));

                // launch app
                try
                {
                    // The current directory is process-wide; the finally restores it even if
                    // Process.Start throws.
                    Process.Start(_targetExePath, String.Empty);
                }
                finally
                {
                    // set saved one
                    Directory.SetCurrentDirectory(currentDirectory);
                }

                // Called inside the using block, so the launcher lock is held until startup is
                // seen or the timeout throws.
                WaitForInitialization();
            }
        }

        /// <summary>
        /// Waits until initialization will be finished
        /// </summary>
        private void WaitForInitialization()
        {
            var start = DateTime.Now;

            while (true)
            {
                // check initialized
                if (NamedLock.IsLocked(PlatCommInitializedMutexName))
                {
                    return;
                }

                // sleep
                Thread.Sleep(LaunchExpectationDelayMsecs);

                // check timeout
                var duration = DateTime.Now - start;
                // Checked only after sleeping, so a target that is not yet ready always costs at
                // least one second. With 20 seconds, the throw comes on the first check past 20
                // elapsed seconds.
                if (duration.TotalSeconds > _launchTimeoutSecs)
                {
                    throw new InvalidOperationException("Couldn't start the PlatComm during the specified period of time");
                }
            }
        }

        /// <summary>
        /// Gets launch timeout from registry or default value
        /// </summary>
        /// <returns>The launch timeout in seconds</returns>
        private int GetLaunchTimeoutFromRegistry()
        {
            int launchTimeoutSecs;
            try
            {
                using (var registrySettings = new RegistrySettings(RegistrySettings.RootPath, false))
                {
                    launchTimeoutSecs = (int)registrySettings.ReadValue(PlatCommServiceId, "PlatcommLaunchTimeout", SettingsValueKind.Integer, DefaultLaunchTimeoutSecs);
                }
            }
            catch (Exception)
            {
                // Any exception from the registry read, including a failed cast to int, falls back
                // to the default.
                launchTimeoutSecs = DefaultLaunchTimeoutSecs;
            }
            return launchTimeoutSecs;
        }

        #endregion
    }
}
