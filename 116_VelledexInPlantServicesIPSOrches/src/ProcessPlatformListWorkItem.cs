using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// <para> Encapsulates functionality to gather list of connected</para>
    /// <para> platforms </para>
    /// </summary>
    public class ProcessPlatformListWorkItem : OrchestratorWorkItemBase
    {
        /// <summary>
        /// <para> Initializes a new instance of ProcessPlatformListWorkItem type</para>
        /// </summary>
        /// <param name="container">
        /// <para> Unity IoC container required for resolving subordinate services </para>
        /// </param>
        /// <param name="logger">
        /// <para> A valid <see cref="ILogger"/> implementing type instance that will be </para>
        /// <para> used for logging messages </para>
        /// </param>
        public ProcessPlatformListWorkItem(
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
                    (ProcessPlatformListWorkItemSpecifier)specifier, 
                    userContext, 
                    cancellationToken, 
                    progress);
        }
        /// <summary>
        /// <para> Executes steps necessary to sort list of connected and</para>
        /// <para> disconnected platforms</para>
        /// </summary>
        /// <param name="specifier">
        /// <para> The specifier that holds details of the</para>
        /// <para> platform list request</para>
        /// </param>
        /// <param name="userContext">
        /// <para> User context object supplied by client</para>
        /// </param>
        /// <param name="cancellationToken">
        /// <para> A cancellation token instance which will be </para>
        /// <para> monitored by this asynchronous procedure</para>
        /// </param>
        /// <returns>
        /// <para> A valid non-null <see cref="ProcessPlatformListWorkItemResult"/> instance</para>
        /// </returns>
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(
            ProcessPlatformListWorkItemSpecifier specifier, 
            object userContext, 
            CancellationToken cancellationToken, 
            IProgress<OrchestratorProgressInfo> progress)
        {
            // Save reference
            this.WorkItemProgress = progress;

            // A zero delay with the token throws a TaskCanceledException at once if cancellation
            // was already requested, otherwise completing without suspending.
            await Task.Delay(0, cancellationToken);

            // This second check only matters if the token is cancelled between the delay and here;
            // after it the method runs to completion with no further cancellation checks.
            cancellationToken.ThrowIfCancellationRequested();

            // Create a copy of enrolled platform ids
            List<string> enrolledPlatformIds = 
                specifier.PlatformIds.ToList<string>();

            // Resolve connection service
            IConnectionService connectionService =
                this.Container.Resolve<IConnectionService>();

            // Get all connected platforms
            List<PlatformInformation> connectedPlatforms =
                connectionService
                    .GetConnectedPlatformsAsync()
                        .ToList<PlatformInformation>();

            // Determine disconnected platforms
            List<string> disconnectedPlatforms = new List<string>();

            // Iterate and check existence of enrolled platform
            foreach(string enrolledPlatform in enrolledPlatformIds)
            {
                // If the enrolled platform id does not exist in connected
                // platform list that means the platform has been disconnected
                if(!connectedPlatforms.Exists(
                    x => x.PlatformIdentifier.Id == enrolledPlatform))
                {
                    // Update disconnected list
                    disconnectedPlatforms.Add(enrolledPlatform);
                }
            }

            // On success
            Velledex.InPlant.Common.Status.Status statusObject = new Velledex.InPlant.Common.Status.Status(
                null,
                StatusType.Validate,
                true);
            
            // Return connected and disconnected platform IDs
            ProcessPlatformListWorkItemResult result =
                new ProcessPlatformListWorkItemResult()
                {
                    Status = statusObject,
                    ConnectedPlatformIds = connectedPlatforms.Select(s => s.PlatformIdentifier.Id).ToArray(),                    
                    DisconnectedPlatformIds = disconnectedPlatforms.ToArray()
                };

            // Connected ids include every platform the connection service lists, enrolled or not,
            // whereas disconnected ids are limited to enrolled ids; for example, enrolled A and B
            // with connected B and C gives connected B, C and disconnected A. A null PlatformIds
            // throws before this point, and duplicate enrolled ids that are not connected appear
            // twice in the disconnected list. Id matching uses ordinal, case-sensitive string
            // equality, and each enrolled id scans the whole connected list.
            return result; 
        }        
        /// <summary>
        /// <para> Provides progress information to caller if caller has</para>
        /// <para> request progress reporting</para>
        /// </summary>
        /// <param name="obj"></param>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            // Trigger only if progress information is required
            if (this.WorkItemProgress != null)
            {
                // Reported under this work item's name with the request id so the orchestrator can
                // attribute the percentage; nothing in this class passes this handler to a
                // service.
                this.WorkItemProgress.Report(
                    new OrchestratorProgressInfo(
                        this.ServiceRequestId, 
                        "ProcessPlatformListWorkItem",
                        obj.PercentCompletedValue));
            }
        }        
    }
}
