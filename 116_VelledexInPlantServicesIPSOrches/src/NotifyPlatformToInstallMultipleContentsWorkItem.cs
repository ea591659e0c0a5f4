/*
 * Sends every content in a specifier to the platform install service in one request. If the
 * install succeeds, it deletes each content's file, matched by file name, from the IPS content
 * repository folder for the platform's serial number. Install progress is forwarded to the
 * orchestrator progress sink held by the base class. No exceptions are caught, so install errors,
 * cancellation and delete errors all propagate to the caller.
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
    /// Work item for notifying the platform to install multiple contents
    /// </summary>
    public class NotifyPlatformToInstallMultipleContentsWorkItem : OrchestratorWorkItemBase
    {
        #region Fields
        #endregion Fields

        #region Constructor
        public NotifyPlatformToInstallMultipleContentsWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// A specifier of any other type throws InvalidCastException here, before any work starts.
        /// </summary>
        public async override Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            return await ProcessInternalAsync((NotifyPlatformToInstallMultipleContentsWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(NotifyPlatformToInstallMultipleContentsWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Completes at once unless the token is already cancelled, in which case the await
            // throws.
            await Task.Delay(0, cancellationToken);

            // Set before the install call so that ReportWorkItemProgress can forward the install
            // service's progress reports.
            WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();
            var platformServiceManager = Container.Resolve<IPlatformServiceManager>();
            var installService = platformServiceManager.ResolvePlatformInstallService();

            // Default success status, returned as is when Contents is empty; a null Contents
            // throws on the Length check below.
            Status status = new Status(null, StatusType.Successful, true);

            if (specifier.Contents.Length > 0)   //  Sanity check
            {
                string platformId = specifier.PlatformId;
                // Used only to build the repository path of the files deleted after a successful
                // install.
                string serialNumber = OrchestratorWorkItemHelper.ResolveToSerialNumber(specifier.PlatformId);

                // Send request to install the Content file to the platform:
                InstallServiceSpecifier installSpecifier = new InstallServiceSpecifier()
                {
                    Contents = specifier.Contents,
                    PlatformId = platformId
                };

                // There is no try block, so an exception or a cancellation during the install
                // propagates out of ProcessAsync.
                var installServiceResult = await installService.InstallAsync(installSpecifier, cancellationToken,new Progress<InstallProgressResult>(ReportWorkItemProgress));
                if (installServiceResult.IsSuccessful)
                {
                    foreach (var content in specifier.Contents)
                    {
                        // The name is kept with its extension: Location D:\x\a.pkg with serial SN1
                        // deletes IpsContent\SN1\a.pkg. File.Delete ignores a missing file but
                        // throws if the folder is missing. The file at Location itself is left in
                        // place, and Location is not changed.
                        File.Delete(Path.Combine(OrchestratorConstants.Repositories.IpsContent, serialNumber, Path.GetFileName(content.Location)));
                    }
                }
                else
                {
                    // The install message is wrapped in an exception, and the success flag is
                    // copied from the result, which is false on this branch.
                    status = new Status(new Exception(installServiceResult.ExceptionMessage), StatusType.Successful, installServiceResult.IsSuccessful);
                }
            }

            return new NotifyPlatformToInstallMultipleContentsWorkItemResult
            {
                Status = status
            };
        }
        /// <summary>
        /// Report Work item progress
        /// </summary>
        /// <param name="obj"></param>
        private void ReportWorkItemProgress(InstallProgressResult obj)
        {
            // Null when the caller passed no progress sink, in which case install progress reports
            // are dropped.
            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "NotifyPlatformToInstallMultipleContentsWorkItem", obj.PercentCompletedValue));
            }
        }
        #endregion Methods
    }
}
