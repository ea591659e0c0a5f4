/*
 * Reads the upgrade service's folder paths from registry settings, creates those folders and an
 * audit file, then wires repository, browse, shell, time-sync and transfer services into an
 * UpgradeRequestReceiver bound to the local platform under the application id "UPGRADE_RECEIVER".
 * The settings object goes back through an out parameter so the caller can keep using it.
 * RestartAndExitManager puts restart and exit requests under one lock: it queues a restart at most
 * once, and an exit only if neither a restart nor an exit was already requested.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using BrowseService = Velledex.InPlant.Services.Platform.Upgrade.Services.Top.BrowseService;
using RegistryService = Velledex.InPlant.Services.Platform.Upgrade.Services.Middle.RegistryService;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// The bootstrapper for upgrade service.
    /// This class construct all the related objects used by this service.
    /// </summary>
    public class UpgradeBootstrapper
    {
        /// <summary>
        /// Registry subkey under the settings root that holds every value this bootstrapper reads,
        /// under the value names that UpdateShell reads too (Mono's registry matches names by case).
        /// </summary>
        private const string UpgradeServiceId = "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7";

        /// <summary>
        /// Steps run in order: read the values, create the folders, then build the services that
        /// use those folders.
        /// </summary>
        public UpgradeRequestReceiver Bootstrap(out Dragon.Utility.Settings.RegistrySettings settings)
        {
            settings = new Dragon.Utility.Settings.RegistrySettings(Dragon.Utility.Settings.RegistrySettings.RootPath,
                false);

            // Each path is read from the service's subkey, and environment variable references
            // such as %TEMP% are then expanded into real paths.
            string incomingFolder = settings.ReadValue<string>(UpgradeServiceId, Constants.RegKeyName.IncomingFolder).ExpandEnvironmentVariables();
            string tempFolder = settings.ReadValue<string>(UpgradeServiceId, Constants.RegKeyName.TempFolder).ExpandEnvironmentVariables();
            string contentsFolder = settings.ReadValue<string>(UpgradeServiceId, Constants.RegKeyName.ContentsFolder).ExpandEnvironmentVariables();
            string auditFolder = settings.ReadValue<string>(UpgradeServiceId, Constants.RegKeyName.AuditFolder).ExpandEnvironmentVariables();
            string unloadFilesFolder = settings.ReadValue<string>(UpgradeServiceId, Constants.RegKeyName.UnloadFilesFolder).ExpandEnvironmentVariables();
            bool OverrideMode = settings.ReadValue<bool>(UpgradeServiceId, Constants.RegKeyName.OverrideMode);
            // Directory.CreateDirectory does nothing for a folder that already exists, so repeated
            // starts do not fail here.
            Directory.CreateDirectory(incomingFolder);
            Directory.CreateDirectory(tempFolder);
            Directory.CreateDirectory(contentsFolder);
            Directory.CreateDirectory(auditFolder);

            Directory.CreateDirectory(unloadFilesFolder);
            // The path is built by plain concatenation, so the audit folder value must end with a
            // separator for the file to land inside it; a missing file is created holding one
            // newline.
            if (!File.Exists(auditFolder + "AuditRepository.txt"))
            {
                (auditFolder + "AuditRepository.txt").AppendAllText(Environment.NewLine);
            }

            // The content registry gets the same settings and subkey, so it reads from the same
            // place as the folder values above.
            var contentRegistry = new ContentRegistryPc(settings, UpgradeServiceId);
            var registryService = new RegistryService(contentRegistry, null);
            var browseService = new BrowseService(registryService);
            var processManager = new Dragon.Utility.ProcessManagerNoShell();

            var userInteractionMock = new Dragon.Utility.UserInteractionMock();
            var platformId = new PlatformId(PlatformManager.LocalPlatformName);
            var restartManager = new RestartAndExitManager();


            var updateShellLogic = new UpdateShellLogic(tempFolder);
            var uninstallShellLogic = new UpdateShellLogic(tempFolder);
            var systemTimeSyncLogic = new SystemTimeSyncLogic();

            var applicationIdUpgrade = new ApplicationId("UPGRADE_RECEIVER");
            // The receiver's endpoint pairs the local platform's name with the fixed application
            // id.
            var endPointReceiver = new EndPoint(platformId, applicationIdUpgrade);

            var upgradeReceiver = new UpgradeRequestReceiver(incomingFolder,
                new BrowseLogic(browseService, new HardwareInfoService()),
                updateShellLogic, uninstallShellLogic, systemTimeSyncLogic,
                endPointReceiver, processManager, userInteractionMock, new TransferService());

            return upgradeReceiver;
        }
    }

    internal class RestartAndExitManager : IApplicationExitManager, IRestartManager
    {
        /// <summary>
        /// One lock guards both flags, so restart and exit decisions never interleave.
        /// </summary>
        private readonly object _syncRoot = new object();
        private bool _isRestarting;
        private bool _isExiting;

        public void RequestOsRestart(int delayBeforeRestartSeconds)
        {
            lock (this._syncRoot)
            {
                if (!this._isRestarting)
                {
                    ThreadPool.QueueUserWorkItem(
                        state =>
                        {
                            // The delay is in seconds and is converted to milliseconds, so 5
                            // becomes a 5000 ms sleep on a thread-pool thread, with the lock
                            // already released.
                            Thread.Sleep(delayBeforeRestartSeconds*1000);
                            SystemPowerState.SoftReset();
                        });
                    // The flag is set while the lock is still held, so any later call sees it
                    // before it can queue a second reset.
                    this._isRestarting = true;
                }
            }
        }

        public void RequestApplicationExit(int delayBeforeExitSeconds)
        {
            lock (this._syncRoot)
            {
                // An exit is skipped once a restart is pending, because killing the process would
                // also end the thread waiting to reset the device.
                if (!this._isRestarting && !this._isExiting)
                {
                    ThreadPool.QueueUserWorkItem(
                        state =>
                        {
                            Thread.Sleep(delayBeforeExitSeconds*1000);
                            // Kill ends the process at once, without running normal shutdown code.
                            Process.GetCurrentProcess().Kill();
                        });
                    this._isExiting = true;
                }
            }
        }
    }
}
