/*
 * Downloads content for export by sending one DORDANOR get-content request, built from the
 * specifier's platform id and content, and packaging what comes back with a status. ProcessAsync
 * casts the generic specifier and delegates to ProcessInternalAsync. That method stores the
 * progress sink, resolves the request sender from the container, and awaits the request.
 * ReportWorkItemProgress relays the sender's progress through the shared WorkItemProgress field,
 * so that field is set before the request goes out.
 */
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class DownloadContentForExportWorkItem : OrchestratorWorkItemBase
    {
        public DownloadContentForExportWorkItem(IUnityContainer container, ILogger logger) : base(container, logger) { }

        public async override Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext,
            CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if a different specifier type is passed in.
            return await ProcessInternalAsync((DownloadContentForExportWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(DownloadContentForExportWorkItemSpecifier specifier, object userContext,
            CancellationToken cancellationToken, System.IProgress<OrchestratorProgressInfo> progress)
        {
            // With an already cancelled token this awaits a cancelled task and throws; otherwise
            // it completes at once.
            await Task.Delay(0, cancellationToken);

            // Stored so the DORDANOR progress callback can forward percentages while the request runs.
            this.WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();
            var dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();
            // Platform id and content become the install base that the request payload carries.
            var installBase = OrchestratorMapper.MapContentToRegistrationInformation(specifier.PlatformId, specifier.Content);
            var contents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

            // Each call gets a fresh request id, and the timestamp is local time.
            var dordanorRequest = new DordanorGetContentRequestSpecifier
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.GetContentRequest,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                },
                Payload = new DordanorGetContentRequestPayload
                {
                    InstallBase = installBase
                }
            };

            // Progress<T> captures the current synchronization context when constructed, so
            // ReportWorkItemProgress runs on that context or on the thread pool.
            var contentsResponse = await dordanorRequestSender.ProcessRequest(dordanorRequest, cancellationToken, new Progress<DordanorRequestProgress>(ReportWorkItemProgress));
            var statuses = new List<Status>();
            var statusResult = true;

            // Default status used when the response carries no status: update status none, marked
            // successful.
            var status = new Status(null, StatusType.W_UPDATE_STATUS_IS_NONE, true);
            if (contentsResponse.Status != null)
            {
                // The overall success follows the response status, not whether any contents came
                // back.
                statusResult = contentsResponse.Status.IsSuccessful;
                statuses.Add(contentsResponse.Status);

                // Contents stay an empty list, giving an empty array in the result, unless the
                // payload holds at least one content item.
                if (contentsResponse.Payload != null && contentsResponse.Payload.InstallBase.Contents.Count > 0)
                {
                    contents = OrchestratorMapper.MapContentImsToContents(contentsResponse.Payload.InstallBase.Contents);
                }
            }

            // Here statuses holds at most the single response status, which is wrapped together
            // with its success flag.
            if (statuses.Count > 0)
            {
                status = new Status(null, StatusType.W_UPDATE_STATUS_IS_NONE, statuses, statusResult);
            }

            // Registration files and target location are copied unchanged from the specifier.
            return new DownloadContentForExportWorkItemResult
            {
                Status = status,
                Contents = contents.ToArray(),
                ContentTargetLocation = specifier.ContentTargetLocation,
                RegistrationFiles = specifier.RegistrationFiles
            };
        }

        /// <summary>
        /// Each report is tagged with ServiceRequestId and the work item's name; it is dropped when
        /// no progress sink was given.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "DownloadContentForExportWorkItem",
                    obj.PercentCompletedValue));
            }
        }
    }
}
