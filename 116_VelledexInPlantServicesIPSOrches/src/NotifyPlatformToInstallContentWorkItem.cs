/*
 * Sends a specifier's content files to the platform install service, which is reached through the
 * Unity container. When the install succeeds, it deletes each content's original file and its
 * .cmspkg copy from the IPS content repository folder for the platform's serial number. Install
 * progress is forwarded to the orchestrator progress sink held by the base class. Exceptions and
 * install failures become the returned Status instead of propagating. A successful install's
 * registration file is handed back in the result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Velledex.InPlant.Common.Status;
using System.IO;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// SHOULD NEVER, EVER BE CALLED VIA AN ORCHESTRATOR REGUEST - EVER!!!!
    /// This work item notifies the platform to install content into the ips3k platform
    /// </summary>
    public class NotifyPlatformToInstallContentWorkItem : OrchestratorWorkItemBase
    {
        #region Fields
        /// <summary>
        /// Kept so the catch block in ProcessInternalAsync can log exceptions before turning them
        /// into a failed Status.
        /// </summary>
        private ILogger _logger;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Constructor for work Item
        /// </summary>
        /// <param name="container"></param>
        /// <param name="logger"></param>
        public NotifyPlatformToInstallContentWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
            _logger = logger;
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// SHOULD NEVER, EVER be called as a result of an ORCHESTRATOR REQUEST - EVER!!!!!!!
        /// </summary>
        /// <param name="specifier"></param>
        /// <param name="userContext"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public async override Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // A specifier of any other type throws InvalidCastException here, before any work
            // starts.
            return await ProcessInternalAsync((NotifyPlatformToInstallContentWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(NotifyPlatformToInstallContentWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // With a zero delay this completes at once, unless the token is already cancelled, in
            // which case the await throws.
            await Task.Delay(0, cancellationToken);
            // Stored before the install call so that ReportWorkItemProgress, which the install
            // service calls back through Progress<T>, has a sink to forward percentages to.
            WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();
            var platformServiceManager = Container.Resolve<IPlatformServiceManager>();
            var installService = platformServiceManager.ResolvePlatformInstallService();

            // Default success status, returned unchanged when Contents is empty; an empty request
            // therefore reports success with a null RegistrationFile.
            Status status = new Status(null, StatusType.Successful, true);
            RegistrationFile registrationFile = null;

            // A null Contents array throws here, outside the try block, so that exception reaches
            // the caller.
            if (specifier.Contents.Length > 0)   //  Sanity check
            {
                string platformId = specifier.PlatformId;
                // The serial number is used only to build the repository path of the .cmspkg copy
                // below.
                string serialNumber = OrchestratorWorkItemHelper.ResolveToSerialNumber(specifier.PlatformId);

                // Send request to install the Content file to the platform:
                InstallServiceSpecifier installSpecifier = new InstallServiceSpecifier()
                {
                    Contents = specifier.Contents,
                    PlatformId = platformId
                };

                // Exceptions from the install call or the file deletions, including
                // OperationCanceledException from the token, are logged and become a failed
                // Status.
                try
                {
                    var installServiceResult = await installService.InstallAsync(installSpecifier, cancellationToken, new Progress<InstallProgressResult>(ReportWorkItemProgress));
                    if (installServiceResult.IsSuccessful)
                    {
                        registrationFile = installServiceResult.RegistrationFile;
                        foreach (var content in specifier.Contents)
                        {
                            if (File.Exists(content.Location))
                                FileHelper.Delete(content.Location);

                            // Overwrites Location on the caller's own content object, so the
                            // specifier holds the repository paths afterwards. For example,
                            // Location C:\in\pkg1.zip with serial SN1 becomes
                            // IpsContent\SN1\pkg1.cmspkg.
                            content.Location = Path.Combine(OrchestratorConstants.Repositories.IpsContent, serialNumber, Path.GetFileNameWithoutExtension(content.Location) + ".cmspkg");

                            if (File.Exists(content.Location))
                            {
                                // Attributes are reset to Normal first so that a read-only copy
                                // can still be deleted.
                                File.SetAttributes(content.Location, FileAttributes.Normal);
                                FileHelper.Delete(content.Location);
                            }
                        }
                    }
                    else
                    {
                        // The install service's message is wrapped in an exception, and the
                        // status's success flag comes from the install result, which is false on
                        // this branch.
                        status = new Status(new Exception(installServiceResult.ExceptionMessage), StatusType.Successful, installServiceResult.IsSuccessful);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log(new LogEntry(ex));
                    status = new Status(ex);
                }
            }

            return new NotifyPlatformToInstallContentWorkItemResult
            {
                RegistrationFile = registrationFile,
                Status = status
            };
        }

        /// <summary>
        /// Report some results
        /// </summary>
        /// <param name="progress"></param>
        private void ReportWorkItemProgress(InstallProgressResult progress)
        {
            if (WorkItemProgress != null)
            {
                // The label names this work item, and the percentage from the install service is
                // passed through unchanged.
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "NotifyPlatformToInstallContentWorkItem", progress.PercentCompletedValue));
            }
        }
        #endregion Methods
    }
}
