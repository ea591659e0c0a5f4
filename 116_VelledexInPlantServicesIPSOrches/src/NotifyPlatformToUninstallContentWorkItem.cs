using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Unity;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{

    /// <summary>
    /// <para> Encapsulates functionality to notify platform to uninstall one or more content</para>
    /// <para> in an asynchronous fashion </para>
    /// </summary>
    public class NotifyPlatformToUninstallContentWorkItem : OrchestratorWorkItemBase
    {
        /// <summary>
        /// <para> Initializes a new instance of NotifyPlatformToUninstallContentWorkItem</para>
        /// <para> type </para>
        /// </summary>
        /// <param name="container">
        /// <para> Unity IoC container required for resolving subordinate services </para>
        /// </param>
        /// <param name="logger">
        /// <para> A valid <see cref="ILogger"/> instance </para>
        /// </param>
        public NotifyPlatformToUninstallContentWorkItem(
            IUnityContainer container, 
            ILogger logger) 
            : base(container, logger)
        {
        }

        /// <summary>
        /// Processes the work item asynchronously
        /// </summary>
        public override async Task<OrchestratorWorkItemResultBase> 
            ProcessAsync(
                OrchestratorWorkItemSpecifierBase specifier, 
                object userContext, 
                CancellationToken cancellationToken, 
                IProgress<OrchestratorProgressInfo> progress)
        {
            // Delegate
            return await 
                this.ProcessInternalAsync(
                    (NotifyPlatformToUninstallContentWorkItemSpecifier)specifier, 
                    userContext, 
                    cancellationToken, 
                    progress);
        }
        /// <summary>
        /// <para> Executes steps necessary to notify platform to uninstall</para>
        /// <para> Current content </para>
        /// </summary>
        /// <param name="specifier">
        /// <para> The specifier that holds details of the</para>
        /// <para> uninstall request</para>
        /// </param>
        /// <param name="userContext">
        /// <para> User context object supplied by client</para>
        /// </param>
        /// <param name="cancellationToken">
        /// <para> A cancellation token instance which will be </para>
        /// <para> monitored by this asynchronous procedure</para>
        /// </param>
        /// <returns>
        /// <para> A valid non-null <see cref="NotifyPlatformToUninstallContentWorkItemResult"/> instance</para>
        /// </returns>
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(
            NotifyPlatformToUninstallContentWorkItemSpecifier specifier, 
            object userContext, 
            CancellationToken cancellationToken, 
            IProgress<OrchestratorProgressInfo> progress)
        {
            // Save reference
            this.WorkItemProgress = progress;

            // Cancellation is checked only here, before any service is resolved; a request
            // cancelled now throws out of the method instead of returning a failed status, since
            // this check sits outside the try block.
            cancellationToken.ThrowIfCancellationRequested();

            // Both resolutions happen outside the try block, so a resolution failure propagates to
            // the caller rather than being turned into a failed Status.
            IPlatformServiceManager platformServiceManager =
                this.Container.Resolve<IPlatformServiceManager>();

            // The uninstall service comes from the platform service manager rather than straight
            // from the container.
            IUninstallService uninstallService = 
                platformServiceManager.ResolvePlatformUninstallService();

            // The default status is success with no exception, so an empty content list, or a call
            // that reports success, returns this object unchanged.
            Velledex.InPlant.Common.Status.Status statusObject = 
                new Velledex.InPlant.Common.Status.Status(
                    null,
                    StatusType.Connection,
                    true);

            // Any exception from the uninstall call, including an OperationCanceledException
            // raised by the token inside it, is caught below and reported as a failed Connection
            // status instead of being rethrown.
            try
            {
                // An empty Contents array skips the platform call entirely and counts as success;
                // a null Contents array throws here and is caught below as a failure.
                if(specifier.Contents.Length > 0)
                {
                    // Notify platform of content to uninstall
                    UninstallServiceResult result =
                        await
                            uninstallService.UninstallAsync(
                                new UninstallServiceSpecifier()
                                {
                                    Contents = specifier.Contents,
                                    PlatformId = specifier.PlatformId
                                },
                                cancellationToken,
                                new Progress<UninstallProgressResult>(
                                    this.ReportWorkItemProgress));

                    // On failure update status
                    if (!result.IsSuccessful)
                    {
                        // Only the message text of the service's failure is kept, wrapped in a new
                        // Exception; the status flag is taken from the result, which is false on
                        // this path.
                        statusObject =
                        new Velledex.InPlant.Common.Status.Status(
                            new Exception(result.ExceptionMessage),
                            StatusType.Connection,
                            result.IsSuccessful);
                    }
                }
            }
            catch(Exception ex)
            {
                // The caught exception is stored whole, so the caller sees its type and stack,
                // unlike the service-reported failure above.
                statusObject =
                new Velledex.InPlant.Common.Status.Status(
                    ex,
                    StatusType.Connection,
                    false);
            }           

            // A result is returned on every path that reaches this point, so callers read success
            // or failure from Status rather than from an exception.
            return new NotifyPlatformToUninstallContentWorkItemResult()
            {
                Status = statusObject
            };
        }
        /// <summary>
        /// <para> Provides progress information to caller if caller has</para>
        /// <para> request progress reporting</para>
        /// </summary>
        /// <param name="obj"></param>
        private void ReportWorkItemProgress(UninstallProgressResult obj)
        {
            // Trigger only if progress information is required
            if (this.WorkItemProgress != null)
            {
                // Progress is tagged with this work item's name and the request id so the
                // orchestrator can tell which step reported the percentage.
                this.WorkItemProgress.Report(
                    new OrchestratorProgressInfo(
                        this.ServiceRequestId,
                        "NotifyPlatformToUninstallContentWorkItem",
                        obj.PercentCompletedValue));
            }
        }
    }
}
