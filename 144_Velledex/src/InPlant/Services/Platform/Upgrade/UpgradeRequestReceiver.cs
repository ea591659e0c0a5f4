/*
 * Serves upgrade requests from other platforms on top of RequestReceiverBase, which it starts once
 * every dependency has been checked. ProcessRequest picks a handler by topic tag. Install and
 * update run each listed package through IUpdateLogic, uninstall passes the list to
 * IUninstallLogic, time sync calls ISystemTimeSyncLogic, and browse only reports progress. Each
 * successful handler ends in SendResult, which generates a registration file, transfers it to the
 * responding platform and replies with its remote path. Every handler turns exceptions into a
 * failed reply. Install or uninstall may start a delayed restart after replying.
 */
using System;
using System.IO;

using Velledex.Dragon.Licensing;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Requests;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Handles six topics. REGISTRATION is answered like BROWSE, with the registration file.
    /// </summary>
    public class UpgradeRequestReceiver : RequestReceiverBase<UpgradeTopicData, UpgradeTopicResult>
    {
        private const string InstallQuestionToRestart = "Some contents are installed. Restart unit to apply changes. Restart now?";
        private const string UninstallQuestionToRestart = "Some contents are uninstalled. Restart unit to apply changes. Restart now?";
        private const string PackageExtension = "cmspkg";

        private readonly ILog _log;
        private readonly string _temporaryRepositoryDir;
        private readonly IBrowseLogic _browseLogic;
        private readonly IUpdateLogic _updateLogic;
        private readonly IUninstallLogic _uninstallLogic;
        private readonly ISystemTimeSyncLogic _systemTimeSyncLogic;
        private readonly ITransferService _transferService;
        private readonly IDeviceActivation _registrationLogic;

        private readonly IProcessManager _processManager;
        private readonly IUserInteraction _userInteraction;
        /// <summary>
        /// This default is always replaced in the constructor, which requires
        /// delayBeforeRestartSeconds to be at least 1. It is the delay passed to BeginRestart.
        /// </summary>
        private readonly int _delayBeforeRestartAndExitSeconds = 15;

        /// <summary>
        /// Each argument check logs an error before throwing, except the userInteraction check,
        /// which throws without logging.
        /// </summary>
        public UpgradeRequestReceiver(
            string temporaryRepositoryDir, int delayBeforeRestartSeconds,
            IBrowseLogic browseLogic,
            IUpdateLogic updateLogic,
            IUninstallLogic uninstallLogic,
            IDeviceActivation registrationLogic,
            ISystemTimeSyncLogic systemTimeSyncLogic,
            EndPoint localEndPoint, 
            IProcessManager processManager,
            IUserInteraction userInteraction,
            ITransferService transferService)
            : base(localEndPoint, new[] { new Topic<string>("BROWSE"), new Topic<string>("INSTALL"), new Topic<string>("UNINSTALL"), new Topic<string>("UPDATE"), new Topic<string>("REGISTRATION"), new Topic<string>("SYSTEMTIMESYNC") }, true, false)
        {
            _log = LogManager.Logger;
            if (temporaryRepositoryDir == null)
            {
                _log.Error("The temporary repository directory is null");
                throw new ArgumentNullException("temporaryRepositoryDir");
            }
            // The directory must exist when the receiver is built. Later requests join package
            // names to it without checking it again.
            if (!Directory.Exists(temporaryRepositoryDir))
            {
                _log.Error("The temporary repository directory does not exist");
                throw new ArgumentException("The temporary repository directory does not exist", "temporaryRepositoryDir");
            }
            if (browseLogic == null)
            {
                _log.Error("The browse logic is null");
                throw new ArgumentNullException("browseLogic");
            }
            if (updateLogic == null)
            {
                _log.Error("The update logic is null");
                throw new ArgumentNullException("updateLogic");
            }
            if (uninstallLogic == null)
            {
                _log.Error("The uninstall logic is null");
                throw new ArgumentNullException("uninstallLogic");
            }
            if (systemTimeSyncLogic == null)
            {
                _log.Error("The system time synchronization logic is null");
                throw new ArgumentNullException("systemTimeSyncLogic");
            }
            if (processManager == null)
            {
                _log.Error("The processManager is null");
                throw new ArgumentNullException("processManager");
            }
            if (userInteraction == null)
            {
                throw new ArgumentNullException("userInteraction");
            }
            if (registrationLogic == null)
            {
                _log.Error("The registration logic is null");
                throw new ArgumentNullException("registrationLogic");
            }
            if (delayBeforeRestartSeconds < 1)
            {
                _log.Error("The delayBeforeRestartSeconds is less than one");
                throw new ArgumentOutOfRangeException("delayBeforeRestartSeconds");
            }
            if (transferService == null)
            {
                _log.Error("The transferService is null");
                throw new ArgumentNullException("transferService");
            }
            _registrationLogic = registrationLogic;
            _delayBeforeRestartAndExitSeconds = delayBeforeRestartSeconds;
            _transferService = transferService;
            _temporaryRepositoryDir = temporaryRepositoryDir;
            _browseLogic = browseLogic;
            _updateLogic = updateLogic;
            _uninstallLogic = uninstallLogic;
            _systemTimeSyncLogic = systemTimeSyncLogic;
            _processManager = processManager;
            _userInteraction = userInteraction;
            // Start comes after every field is assigned, because the request handlers read these
            // fields.
            Start();
        }

        /// <summary>
        /// Each handler sends its own reply, on success or failure, so ProcessRequest itself never
        /// responds.
        /// </summary>
        protected override void ProcessRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            _log.Trace("Processing a request: {0}", requestSpecifier);
            // An unmatched tag is only logged, and the requester gets no response.
            if (requestSpecifier.Topic.Tag.CmpCase("BROWSE") || requestSpecifier.Topic.Tag.CmpCase("REGISTRATION"))
            {
                ProcessBrowseRequest(requestSpecifier);
            }
            else if (requestSpecifier.Topic.Tag.CmpCase("INSTALL") ||
                     requestSpecifier.Topic.Tag.CmpCase("UPDATE"))
            {
                ProcessInstallRequest(requestSpecifier);
            }
            else if (requestSpecifier.Topic.Tag.CmpCase("UNINSTALL"))
            {
                ProcessUninstallRequest(requestSpecifier);
            } else if (requestSpecifier.Topic.Tag.CmpCase("SYSTEMTIMESYNC"))
            {
                ProcessSystemTimeSyncRequest(requestSpecifier);
            }
            _log.Trace("The request has been processed");
        }

        /// <summary>
        /// Cancelling, pausing and resuming only log a warning and change nothing in a request that
        /// is already running.
        /// </summary>
        protected override void ProcessCancellation(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            _log.Warn("Cancellation is not supported");
        }

        protected override void ProcessPausing(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            _log.Warn("Pausing is not supported");
        }

        protected override void ProcessResuming(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            _log.Warn("Resuming is not supported");
        }

        /// <summary>
        /// Does no work of its own: it reports 10 percent and hands over to SendResult, whose
        /// registration file is the whole answer.
        /// </summary>
        private void ProcessBrowseRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            try
            {
                NotifyStateChanged(new AsyncOperationState(requestSpecifier.Id, AsyncOperationStateType.InProgress,
                    10));
                // Starting from 10 percent, SendResult reports 55 (10 + 90 / 2) before the
                // transfer and 100 after it.
                SendResult(requestSpecifier, 10);
                _log.Trace("The registration file request has been handled");
            }
            catch (Exception ex)
            {
                // A failure in generating or transferring the file becomes a reply with a false
                // status, the exception message and its assembly-qualified type name. No result
                // path is set.
                _log.Warn("An exception is caught during the request handling: {0}", ex);
                SendResponse(requestSpecifier.Id, new Status(false),
                    new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                    {
                        HasException = true,
                        ExceptionMessage = ex.Message,
                        ExceptionTypeName = ex.GetType().AssemblyQualifiedName
                    }));
            }
        }

        private void ProcessInstallRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            // The progress icon is shown here and hidden in finally, whether the install succeeds
            // or fails.
            _userInteraction.ShowIcon(Icon.Progress);
            var progressSupport = new SimpleProgressSupport();

            // Initialize gets 80 divided by the package count, e.g. 20 for four packages. Package
            // progress thus spans up to 80 percent, leaving the rest for SendResult.
            progressSupport.Initialize(80d / requestSpecifier.TopicRequestData.Data.ContentsToInstall.Length);


            // Adds the update logic's current percentage to the current step and forwards the
            // combined value under this request's id. It is attached for this request only and
            // removed in finally, so later requests do not report through it.
            EventHandler onUpdateLogicProcessChanged = (s, e) =>
            {
                progressSupport.AddProgressOfStep(_updateLogic.GetPercentage());
                NotifyStateChanged(new AsyncOperationState(requestSpecifier.Id, AsyncOperationStateType.InProgress, progressSupport.GetPercentage()));
            };

            _updateLogic.ProgressChanged += onUpdateLogicProcessChanged;

            try
            {
                var restartIsRequired = false;
                // Every path is validated before any package is installed, so one bad entry
                // rejects the whole request with nothing installed.
                foreach (var contentsToInstall in requestSpecifier.TopicRequestData.Data.ContentsToInstall)
                {
                    if (!IsInsideRepository(contentsToInstall))
                    {
                        throw new ArgumentException("The package is outside of the temporary repository directory", "contentsToInstall");
                    }
                }
                foreach (var contentsToInstall in requestSpecifier.TopicRequestData.Data.ContentsToInstall)
                {
                    var packageName = Path.ChangeExtension(contentsToInstall, PackageExtension);
                    var packagePath = Path.Combine(_temporaryRepositoryDir, packageName);

                    bool restartRequired;
                    bool exitRequired;
                    _updateLogic.Update("file://" + packagePath, out restartRequired, out exitRequired);
                    // NextStep is called once for each package whose update has returned.
                    progressSupport.NextStep();
                    if (restartRequired)
                    {                        
                        // One package that needs a restart is enough to require one.
                        restartIsRequired = true;
                    }
                }
                
                // The reply is sent before any restart begins. A restart happens only when every
                // package succeeded, because an exception jumps to catch.
                SendResult(requestSpecifier, progressSupport.GetPercentage());
                _log.Trace("The install request has been handled");
                if (restartIsRequired)
                {
                    _log.Trace("An OS restart is required. Rebooting the system...");
                    _processManager.BeginRestart(_delayBeforeRestartAndExitSeconds);
                }                    
            }
            catch (Exception ex)
            {
                // A failing package stops the loop. Packages installed before it are not undone
                // here, and no restart is requested.
                _log.Warn("An exception is caught during the request handling: {0}", ex);
                SendResponse(requestSpecifier.Id, new Status(false), new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                {
                    HasException = true,
                    ExceptionMessage = ex.Message,
                    ExceptionTypeName = ex.GetType().AssemblyQualifiedName
                }));
            }
            finally
            {
                _updateLogic.ProgressChanged -= onUpdateLogicProcessChanged;
                _userInteraction.HideIcon(Icon.Progress);
            }
            
        }
        
        /// <summary>
        /// Accepts a relative path with no ".." segment: "pkg/a.zip" passes, while "/x.zip" and
        /// "a/../../x.zip" fail. Segments are split on both slash kinds and trimmed, so " .. " is
        /// rejected too. Null returns true.
        /// </summary>
        private static bool IsInsideRepository(string relativePath)
        {
            if (relativePath == null)
            {
                return true;
            }
            if (Path.IsPathRooted(relativePath))
            {
                return false;
            }
            foreach (var segment in relativePath.Split('\\', '/'))
            {
                if (segment.Trim() == "..")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same shape as the install handler, but the whole list goes to IUninstallLogic in one
        /// call, and NextStep is not called between items.
        /// </summary>
        private void ProcessUninstallRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            _userInteraction.ShowIcon(Icon.Progress);
            var progressSupport = new SimpleProgressSupport();            

            progressSupport.Initialize(80d / requestSpecifier.TopicRequestData.Data.ContentsToUninstall.Length);

           

            EventHandler onUninstallLogicProcessChanged = (s, e) =>
            {
                progressSupport.AddProgressOfStep(_uninstallLogic.GetPercentage());
                NotifyStateChanged(new AsyncOperationState(requestSpecifier.Id, AsyncOperationStateType.InProgress, progressSupport.GetPercentage()));
            };

            _uninstallLogic.ProgressChanged += onUninstallLogicProcessChanged;

            try
            {
                bool restartIsRequired;
                _uninstallLogic.Uninstall(requestSpecifier.TopicRequestData.Data.ContentsToUninstall,
                    out restartIsRequired);
                // SendResult continues from whatever percentage the uninstall progress events
                // reached.
                SendResult(requestSpecifier, progressSupport.GetPercentage());
                _log.Trace("The uninstall request has been handled");

                // restartIsRequired comes back from Uninstall. As with install, the restart starts
                // only after the reply has been sent.
                if (restartIsRequired)
                {
                    _log.Trace("An OS restart is required. Rebooting the system...");
                    _processManager.BeginRestart(_delayBeforeRestartAndExitSeconds);
                }
            }
            catch (Exception ex)
            {
                _log.Warn("An exception is caught during the request handling: {0}", ex);
                SendResponse(requestSpecifier.Id, new Status(false), new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                {
                    HasException = true,
                    ExceptionMessage = ex.Message,
                    ExceptionTypeName = ex.GetType().AssemblyQualifiedName
                }));
            }
            finally
            {
                _uninstallLogic.ProgressChanged -= onUninstallLogicProcessChanged;
                _userInteraction.HideIcon(Icon.Progress);
            }
        }

        /// <summary>
        /// The request's SyncHost is passed to the time sync logic. Starting SendResult at 0 makes
        /// it report 50, then 100, and the reply still carries a registration file.
        /// </summary>
        private void ProcessSystemTimeSyncRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            try
            {
                _systemTimeSyncLogic.SyncSystemTime(requestSpecifier.TopicRequestData.Data.SyncHost);
                SendResult(requestSpecifier, 0);
                _log.Trace("The system time sync request has been handled");
            }
            catch (Exception ex)
            {
                _log.Warn("An exception is caught during the request handling: {0}", ex);
                SendResponse(requestSpecifier.Id, new Status(false), new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                {
                    HasException = true,
                    ExceptionMessage = ex.Message,
                    ExceptionTypeName = ex.GetType().AssemblyQualifiedName
                }));
            }
        }

        /// <summary>
        /// Completion step shared by every handler: generate, report halfway between
        /// currentProgress and 100 (80 gives 90), transfer, report 100, then reply with the remote
        /// path. Any exception propagates to the caller's catch, which sends a failed reply
        /// instead.
        /// </summary>
        private void SendResult(
            RequestSpecifier<UpgradeTopicData> requestSpecifier,
            double currentProgress)
        {
            // The value returned by GenerateRegistrationFile is passed to TransferFile as the file
            // text, so TransferService writes it into a new file. The variable is then reused for
            // the path on the receiving side.
            var registrationFilePath = _browseLogic.GenerateRegistrationFile();
            NotifyStateChanged(new AsyncOperationState(requestSpecifier.Id, AsyncOperationStateType.Completing,
                currentProgress + (100d - currentProgress) / 2));
            // The file goes to the response end point's platform, into the request's
            // WorkingFolder, and is named after the request end point's platform id.
            registrationFilePath = _transferService.TransferFile(requestSpecifier.ResponseEndPoint.Platform.Id,
                registrationFilePath, requestSpecifier.TopicRequestData.Data.WorkingFolder,
                requestSpecifier.RequestEndPoint.Platform.Id);
            NotifyStateChanged(new AsyncOperationState(requestSpecifier.Id, AsyncOperationStateType.Completing, 100));
            // A success reply carries only the remote registration file path.
            SendResponse(requestSpecifier.Id, new Status(true), new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
            {
                RegistrationFilePath = registrationFilePath
            }));
        }
    }
}
