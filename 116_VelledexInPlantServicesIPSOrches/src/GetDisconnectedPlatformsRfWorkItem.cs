/*
 * Builds default registration files for platforms listed as disconnected, without contacting the
 * platforms. Each ID in the specifier becomes one file through
 * OrchestratorWorkItemHelper.BuildDefaultRegistrationFile, in list order. The files are returned
 * in a result marked Success. The progress sink is stored first, and cancellation is checked only
 * once, before the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Unity;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetDisconnectedPlatformsRfWorkItem : OrchestratorWorkItemBase
    {
        public GetDisconnectedPlatformsRfWorkItem(IUnityContainer container, ILogger logger) 
            : base(container, logger)
        {
        }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, 
                                                                                object userContext, 
                                                                                CancellationToken cancellationToken, 
                                                                                IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if the orchestrator passes a specifier of
            // another type.
            return await ProcessInternalAsync((GetDisconnectedPlatformsRfWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(GetDisconnectedPlatformsRfWorkItemSpecifier specifier,
                                                                        object userContext,
                                                                        CancellationToken cancellationToken,
                                                                        IProgress<OrchestratorProgressInfo> progress)
        {
            // This is required for the Orchestrator to report progress information on this workitem back
            // through the service host to the client.
            await Task.Delay(0, cancellationToken);
            WorkItemProgress = progress;
            // This is the only cancellation check; once building has started, the loop runs to the
            // end.
            cancellationToken.ThrowIfCancellationRequested();

            var allDefaultRegistrationFiles = new List<RegistrationFile>();

            // A null DisconnectedPlatformIds makes ToList throw ArgumentNullException, and
            // repeated IDs produce repeated files, one for each occurrence.
            foreach (var platformId in specifier.DisconnectedPlatformIds.ToList())
            {
                var defaultRegistrationFile = OrchestratorWorkItemHelper.BuildDefaultRegistrationFile(platformId);
                allDefaultRegistrationFiles.Add(defaultRegistrationFile);
            }

            // Nothing in the loop reports failure, so Success is always the status returned here.
            var workordersFinalResult = new GetDisconnectedPlatformsRfWorkItemResult()
            {
                Status = new Status(null, StatusType.Success),
                RegistrationFiles = allDefaultRegistrationFiles.ToArray()
            };

            return workordersFinalResult;
        }

        private void ReportWorkItemProgress(RegistrationProgressResult obj)
        {
            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "GetDisconnectedPlatformsRfWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
