/*
 * Receives upgrade requests on six topics and routes each to browse, install, uninstall or system
 * time synchronization handling. Every request is answered with either a registration file path or
 * an exception report. The constructor validates its collaborators, passes the endpoint and topic
 * list to RequestReceiverBase, and calls Start last. The install and uninstall handlers forward
 * progress events from the update or uninstall logic as percentages, and all handlers finish
 * through SendResult. SendResult generates a registration file through the browse logic, writes it
 * through the transfer service into the request's working folder and replies with its path. When
 * installation or uninstallation reports that a restart is needed, the restart is begun only after
 * the success response has been sent.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade
{
    using System;
    using System.IO;
    using Velledex.Dragon.Utility.Log;
    using Velledex.PlatformComm.Interfaces.Requests;
    using Velledex.PlatformComm.Requests;
    using Velledex.Dragon.Utility;

    using IProgressSupport = InPlant.Services.Platform.Upgrade.Common.IProgressSupport;
    using SimpleProgressSupport = InPlant.Services.Platform.Upgrade.Common.SimpleProgressSupport;

    /// <summary>
    /// Provides for exchanging messages with a platform browse/update logic.
    /// </summary>
    public class UpgradeRequestReceiver : RequestReceiverBase<UpgradeTopicData, UpgradeTopicResult>
    {
        /// <summary>
        /// Used as a delay to let the operation system responds to the shutdown command.
        /// </summary>
        private readonly int _delayBeforeRestartAndExitSeconds = 15;

        /// <summary>
        /// The question asked to restart the unit after an installation.
        /// </summary>
        private const string InstallQuestionToRestart = "Some contents are installed. Restart unit to apply changes. Restart now?";

        private const string UninstallQuestionToRestart = "Some contents are uninstalled. Restart unit to apply changes. Restart now?";

        /// <summary>
        /// The extension to add to the package name to have the package file name.
        /// </summary>
        private const string PackageExtension = "cmspkg";

        /// <summary>
        /// The log.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// The path to where packages are temporaryly stored when transfered.
        /// </summary>
        private readonly string _temporaryRepositoryDir;

        /// <summary>
        /// Browse logic reference.
        /// </summary>
        private readonly IBrowseLogic _browseLogic;

        /// <summary>
        /// Update logic reference.
        /// </summary>
        private readonly IUpdateLogic _updateLogic;

        /// <summary>
        /// Uninstall logic reference.
        /// </summary>
        private readonly IUninstallLogic _uninstallLogic;
        
        /// <summary>
        /// The logic that is responsible for synchronization of the system time.
        /// </summary>
        private readonly ISystemTimeSyncLogic _systemTimeSyncLogic;

        /// <summary>
        /// File transfer service.
        /// </summary>
        private readonly ITransferService _transferService;

        /// <summary>
        /// Process manager reference.
        /// </summary>
        private readonly IProcessManager _processManager;

        /// <summary>
        /// User input manager.
        /// </summary>
        private readonly IUserInteraction _userInteraction;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeRequestReceiver"/> class.
        /// </summary>
        /// <param name="temporaryRepositoryDir">The path to the directory where transferred packages are stored temporaryly</param>
        /// <param name="browseLogic">The component responsible for the browse activity.</param>
        /// <param name="updateLogic">The component responsible for the installation activity.</param>
        /// <param name="uninstallLogic">The component responsible for the uninstall activity.</param>
        /// <param name="systemTimeSyncLogic">The component responsible for the synchronization of the system time.</param>
        /// <param name="localEndPoint">The local end point.</param>
        /// <param name="processManager">The process manager.</param>
        /// <param name="userInteraction">The user interaction manager.</param>
        /// <param name="transferService">The file transfer service.</param>
        public UpgradeRequestReceiver(
            string temporaryRepositoryDir,
            IBrowseLogic browseLogic,
            IUpdateLogic updateLogic,
            IUninstallLogic uninstallLogic,
            ISystemTimeSyncLogic systemTimeSyncLogic,
            EndPoint localEndPoint,
            IProcessManager processManager,
            IUserInteraction userInteraction,
            ITransferService transferService)
            : base(localEndPoint, new[]
            {
                new Topic<string>("BROWSE"),
                new Topic<string>("INSTALL"),
                new Topic<string>("UNINSTALL"),
                new Topic<string>("UPDATE"),
                new Topic<string>("REGISTRATION"),
                new Topic<string>("SYSTEMTIMESYNC")
            }, true, false)
        {
            // The logger is fetched before any check so the argument checks below can log before
            // they throw; the base constructor has already run with the topic list by this point.
            _log = LogManager.Logger;
            if (temporaryRepositoryDir == null)
            {
                _log.Error(
                    "The temporary repository directory is null");
                throw new ArgumentNullException(
                    "temporaryRepositoryDir");
            }

            // The directory must exist when the receiver is built; it is checked only here, not
            // again when a package path is later built from it.
            if (!Directory.Exists(temporaryRepositoryDir))
            {
                _log.Error(
                    "The temporary repository directory does not exist");
                throw new ArgumentException(
                    "The temporary repository directory does not exist",
                    "temporaryRepositoryDir");
            }

            if (browseLogic == null)
            {
                _log.Error(
                    "The browse logic is null");
                throw new ArgumentNullException(
                    "browseLogic");
            }

            if (updateLogic == null)
            {
                _log.Error(
                    "The update logic is null");
                throw new ArgumentNullException(
                    "updateLogic");
            }

            if (uninstallLogic == null)
            {
                _log.Error(
                    "The uninstall logic is null");
                throw new ArgumentNullException(
                    "uninstallLogic");
            }

            if (systemTimeSyncLogic == null)
            {
                _log.Error(
                    "The system time synchronization logic is null");
                throw new ArgumentNullException(
                    "systemTimeSyncLogic");
            }

            if (processManager == null)
            {
                _log.Error(
                    "The processManager is null");
                throw new ArgumentNullException(
                    "processManager");
            }

             if (userInteraction == null)
            {
                throw new ArgumentNullException(
                    "userInteraction");
            }
            
            // Fields are assigned only after every check has passed, so a rejected argument throws
            // before Start is ever reached.
            _transferService = transferService;
            _temporaryRepositoryDir = temporaryRepositoryDir;
            _browseLogic = browseLogic;
            _updateLogic = updateLogic;
            _uninstallLogic = uninstallLogic;
            _systemTimeSyncLogic = systemTimeSyncLogic;
            _processManager = processManager;
            _userInteraction = userInteraction;
            // Start is called last, once every field is set, so any request handling it leads to
            // finds all collaborators assigned.
            Start();
        }

        /// <inheritdoc />
        protected override void ProcessRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            _log.Trace("Processing a request: {0}", requestSpecifier);
            // BROWSE and REGISTRATION share one handler, as do INSTALL and UPDATE; a tag that
            // matches none of the branches is only traced and gets no response from this method.
            if (requestSpecifier.Topic.Tag.CmpCase("BROWSE") || requestSpecifier.Topic.Tag.CmpCase("REGISTRATION"))
            {
                ProcessBrowseRequest(requestSpecifier);
            }
            else if (requestSpecifier.Topic.Tag.CmpCase("INSTALL") || requestSpecifier.Topic.Tag.CmpCase("UPDATE"))
            {
                ProcessInstallRequest(requestSpecifier);
            }
            else if (requestSpecifier.Topic.Tag.CmpCase("UNINSTALL"))
            {
                ProcessUninstallRequest(requestSpecifier);
            }
            else if (requestSpecifier.Topic.Tag.CmpCase("SYSTEMTIMESYNC"))
            {
                ProcessSystemTimeSyncRequest(requestSpecifier);
            }

            _log.Trace("The request has been processed");
        }

        /// <inheritdoc />
        protected override void ProcessCancellation(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            // Only a warning is logged; nothing here stops the running operation, and no response
            // is sent for the cancellation.
            _log.Warn("Cancellation is not supported");
        }

        /// <inheritdoc />
        protected override void ProcessPausing(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            // As with cancellation, the request is only logged and the operation is left as it is.
            _log.Warn("Pausing is not supported");
        }

        /// <inheritdoc />
        protected override void ProcessResuming(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            // Resuming is likewise only logged, with no response sent.
            _log.Warn("Resuming is not supported");
        }

        /// <summary>
        /// Processes the browse request.
        /// </summary>
        /// <param name="requestSpecifier">The request to process.</param>
        private void ProcessBrowseRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            // Browse does no work of its own because the answer is the freshly generated
            // registration file, so the handler reports 10 percent and lets SendResult produce and
            // send that file.
            try
            {
                // notifying the sender about progress
                NotifyStateChanged(new AsyncOperationState(
                    requestSpecifier.Id,
                    AsyncOperationStateType.Normal,
                    10d));

                // Starting from 10, SendResult reports 10 + (100 - 10) / 2 = 55 while packaging,
                // then 100 before the success response. It writes the file into the request's
                // working folder and passes the requesting platform id; with TransferService this
                // gives a name such as <platform id>_<local time>_<counter>.xml, with the counter
                // raised until no file of that name exists.
                SendResult(requestSpecifier, 10d);

                _log.Trace("The registration file request has been handled");
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught during the request handling: {0}", exception);
                // Failures, including any thrown inside SendResult, are answered with a failed
                // status and the exception's message and assembly-qualified type name instead of a
                // file path.
                SendResponse(
                    requestSpecifier.Id,
                    new Status(false),
                    new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                    {
                        HasException = true,
                        ExceptionMessage = exception.Message,
                        ExceptionTypeName = exception.GetType().AssemblyQualifiedName
                    }));
            }
        }

        /// <summary>
        /// Processes the install request.
        /// </summary>
        /// <param name="requestSpecifier">The request to process.</param>
        private void ProcessInstallRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            // The restart-required icon stays visible for the whole operation and is hidden in the
            // finally block whatever the outcome.
            _userInteraction.ShowIcon(IconId.RestartRequired);
            SimpleProgressSupport progressSupport = new SimpleProgressSupport();
            // The 80 percent share of progress is split evenly among the packages; for example, 4
            // packages give 20 percent each. SendResult covers the remaining span up to 100.
            progressSupport.Initialize(80d / requestSpecifier.TopicRequestData.Data.ContentsToInstall.Length);
            // The handler closes over this request's id and progress object. Without detaching it
            // afterwards, later operations on the shared update logic would keep reporting
            // progress against this finished request.
            EventHandler progressHandler = (s, e) =>
            {
                // Each event adds the update logic's current percentage for the running package to
                // the overall progress before that figure is forwarded to the sender.
                progressSupport.AddProgressOfStep(_updateLogic.GetPercentage());

                // notifying the sender about progress
                NotifyStateChanged(new AsyncOperationState(
                    requestSpecifier.Id,
                    AsyncOperationStateType.Normal,
                    progressSupport.GetPercentage()));
            };
            _updateLogic.ProgressChanged += progressHandler;
            try
            {
                // The flag is set if any package asks for a restart, so one restart is requested
                // for the whole batch rather than one per package.
                bool systemShouldBeRestarted = false;
                foreach(string packageName in requestSpecifier.TopicRequestData.Data.ContentsToInstall)
                {
                    // GetPackagePath throws for a name that resolves outside the temporary
                    // repository; this aborts the loop, and the remaining packages are not
                    // installed.
                    string packagePath = GetPackagePath(packageName);
                    bool isRestartRequired;
                    bool isShutdownRequired;
                    // The package is handed to the update logic as a file URI built from the
                    // checked local path.
                    _updateLogic.Update(string.Format("file://{0}", packagePath), out isRestartRequired, out isShutdownRequired);
                    // The step is advanced once per package, matching the per-package share given
                    // to Initialize.
                    progressSupport.NextStep();
                    if (isRestartRequired)
                    {
                        systemShouldBeRestarted = true;
                    }
                }

                // The success response carries the registration file path and is sent before any
                // restart is requested.
                SendResult(requestSpecifier, progressSupport.GetPercentage());

                _log.Trace("The install request has been handled");
                if (systemShouldBeRestarted)
                {
                    _log.Trace("An OS restart is required. Rebooting the system...");
                    // The restart is begun with the 15 second delay held in the field. An
                    // exception from a later package skips this call, even if an earlier package
                    // had asked for a restart.
                    _processManager.BeginRestart(_delayBeforeRestartAndExitSeconds);
                }
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught during the request handling: {0}", exception);
                SendResponse(
                    requestSpecifier.Id,
                    new Status(false),
                    new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                    {
                        HasException = true,
                        ExceptionMessage = exception.Message,
                        ExceptionTypeName = exception.GetType().AssemblyQualifiedName
                    }));
            }
            finally
            {
                // Detaching in finally means the handler never outlives the request, whether the
                // request succeeded or failed.
                _updateLogic.ProgressChanged -= progressHandler;
                _userInteraction.HideIcon(IconId.RestartRequired);
            }
        }
        
        /// <summary>
        /// Builds the path of a package file in the temporary repository directory.
        /// </summary>
        /// <param name="packageName">The name of the package.</param>
        /// <returns>The path to the package file.</returns>
        private string GetPackagePath(string packageName)
        {
            // ChangeExtension adds or replaces the extension, so "tools" and "tools.zip" both
            // become "tools.cmspkg".
            string packageFile = Path.ChangeExtension(packageName, PackageExtension);
            // Path.Combine returns the second part alone when it is rooted, so an absolute package
            // name would ignore the repository here; the containment check below rejects it.
            string packagePath = Path.Combine(_temporaryRepositoryDir, packageFile);
            string baseDir = Path.GetFullPath(_temporaryRepositoryDir);
            // A trailing separator is appended so the prefix test matches whole directory names.
            // With a repository of C:\repo, the path C:\repository\x.cmspkg would pass a plain
            // prefix test against C:\repo but fails against C:\repo\.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            // GetFullPath resolves ".." segments, so a name such as "..\other\pkg" becomes a path
            // outside the repository and is rejected; the comparison ignores case.
            string fullPackagePath = Path.GetFullPath(packagePath);
            if (!fullPackagePath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(
                    "The package is outside of the temporary repository directory",
                    "packageName");
            }

            // The combined path is returned as it is; only its resolved form was checked above.
            return packagePath;
        }

        /// <summary>
        /// Processes the uninstall request.
        /// </summary>
        /// <param name="requestSpecifier">The request to process.</param>
        private void ProcessUninstallRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            // Uninstall follows the same icon, progress and handler pattern as install.
            _userInteraction.ShowIcon(IconId.RestartRequired);
            SimpleProgressSupport progressSupport = new SimpleProgressSupport();
            // The 80 percent share is split over the number of contents to uninstall, although all
            // of them are removed by a single Uninstall call below.
            progressSupport.Initialize(80d / requestSpecifier.TopicRequestData.Data.ContentsToUninstall.Length);
            EventHandler progressHandler = (s, e) =>
            {
                progressSupport.AddProgressOfStep(_uninstallLogic.GetPercentage());

                // notifying the sender about progress
                NotifyStateChanged(new AsyncOperationState(
                    requestSpecifier.Id,
                    AsyncOperationStateType.Normal,
                    progressSupport.GetPercentage()));
            };
            _uninstallLogic.ProgressChanged += progressHandler;
            try
            {
                bool systemShouldBeRestarted;
                // All contents go to the uninstall logic in one call, which reports through its
                // out parameter whether a restart is needed.
                _uninstallLogic.Uninstall(requestSpecifier.TopicRequestData.Data.ContentsToUninstall, out systemShouldBeRestarted);
                // As for install, the success response with the registration file path is sent
                // before the restart is requested.
                SendResult(requestSpecifier, progressSupport.GetPercentage());

                _log.Trace("The uninstall request has been handled");
                if (systemShouldBeRestarted)
                {
                    _log.Trace("An OS restart is required. Rebooting the system...");
                    _processManager.BeginRestart(_delayBeforeRestartAndExitSeconds);
                }
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught during the request handling: {0}", exception);
                SendResponse(
                    requestSpecifier.Id,
                    new Status(false),
                    new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                    {
                        HasException = true,
                        ExceptionMessage = exception.Message,
                        ExceptionTypeName = exception.GetType().AssemblyQualifiedName
                    }));
            }
            finally
            {
                // The handler is detached in finally so that the shared uninstall logic keeps no
                // handler bound to this finished request.
                _uninstallLogic.ProgressChanged -= progressHandler;
                _userInteraction.HideIcon(IconId.RestartRequired);
            }
        }

        /// <summary>
        /// Processes the system time synchronization request.
        /// </summary>
        /// <param name="requestSpecifier">The request to process.</param>
        private void ProcessSystemTimeSyncRequest(RequestSpecifier<UpgradeTopicData> requestSpecifier)
        {
            try
            {
                // The host to synchronize with comes from the request data; any failure here is
                // answered with the exception response below.
                _systemTimeSyncLogic.SyncSystemTime(requestSpecifier.TopicRequestData.Data.SyncHost);
                // Even a time sync answers with a new registration file. Starting from 0,
                // SendResult reports 0 + 100 / 2 = 50 percent while packaging and then 100.
                SendResult(requestSpecifier, 0d);

                _log.Trace("The system time sync request has been handled");
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught during the request handling: {0}", exception);
                // The failure response has the same shape as in the other handlers, so the sender
                // can read any topic's error in the same way.
                SendResponse(
                    requestSpecifier.Id,
                    new Status(false),
                    new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                    {
                        HasException = true,
                        ExceptionMessage = exception.Message,
                        ExceptionTypeName = exception.GetType().AssemblyQualifiedName
                    }));
            }
        }
        
        /// <summary>
        /// Sends the operation result.
        /// </summary>
        /// <param name="requestSpecifier">The request specifier.</param>
        /// <param name="currentProgress">The total operation progress.</param>
        private void SendResult(
            RequestSpecifier<UpgradeTopicData> requestSpecifier,
            double currentProgress)
        {
            // generating the registration file
            string content = _browseLogic.GenerateRegistrationFile();

            // notifying the sender about progress
            NotifyStateChanged(new AsyncOperationState(
                requestSpecifier.Id,
                AsyncOperationStateType.Packaging,
                currentProgress + ((100d - currentProgress) / 2)));

            // transfering the registration file
            string registrationFilePath = _transferService.TransferFile(
                requestSpecifier.ResponseEndPoint.Platform.Id,
                content,
                requestSpecifier.TopicRequestData.Data.WorkingFolder,
                requestSpecifier.RequestEndPoint.Platform.Id);

            // notifying the sender about progress
            NotifyStateChanged(new AsyncOperationState(
                requestSpecifier.Id,
                AsyncOperationStateType.Packaging,
                100d));

            // sending the response
            SendResponse(
                requestSpecifier.Id,
                new Status(true),
                new TopicData<UpgradeTopicResult>(new UpgradeTopicResult
                {
                    RegistrationFilePath = registrationFilePath
                }));
        }
    }
}
