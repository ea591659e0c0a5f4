/*
 * Sends one content request for a batch of contents to a request sender taken from the container,
 * then builds a work item result from the reply. ProcessAsync casts the generic specifier and
 * hands it to ProcessInternalAsync. That method maps the specifier's contents into an install base
 * for the platform id, adds the registration file and target location, and awaits the sender.
 * While the request runs, the sender's progress passes through ReportWorkItemProgress to the
 * WorkItemProgress sink stored at the start of the run. The reply's status and any returned
 * contents become the result's Status and Contents.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;
using System.Collections.Generic;
using Content = Velledex.InPlant.Common.DataTransferObjects.Content;
using ContentIm = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class DownloadMultipleContentsWorkItem : OrchestratorWorkItemBase
    {
        private ILogger _logger;
        
        public DownloadMultipleContentsWorkItem(IUnityContainer container, ILogger logger): base(container, logger)
        {
            _logger = logger;
        }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, 
            object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException when a specifier of any other type is passed
            // in.
            return await ProcessInternalAsync((DownloadMultipleContentsWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(DownloadMultipleContentsWorkItemSpecifier specifier,
            object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // A zero delay completes at once, unless the token is already cancelled, in which case
            // awaiting it throws.
            await Task.Delay(0, cancellationToken);

            // The sink is stored before the request is sent so ReportWorkItemProgress can forward
            // the sender's progress through it. Because it is a shared member, this run's sink
            // replaces any earlier one.
            WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();

            var dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();

            var downloadContents = specifier.Contents;

            // This is the default result status: successful, with no child statuses. It is kept
            // when the reply carries no status.
            InPlant.Common.Status.Status status = new InPlant.Common.Status.Status(null,StatusType.Success, true);
            List<InPlant.Common.Status.Status> statusList = new List<InPlant.Common.Status.Status>();
            bool overallSuccess = true;
            List<Content> downloadedContents = new List<Content>();

            var contentIms = new List<ContentIm>();
            // If the specifier's Contents array is null, ToList throws ArgumentNullException.
            contentIms.AddRange(OrchestratorMapper.MapContentsToContentIms(downloadContents.ToList()));

            var platformInformation = new PlatformInformation()
            {
                SerialNumber = specifier.PlatformId
            };

            var installBaseIms = new RegistrationInformation
            {
                PlatformInformation = platformInformation,
                Contents = contentIms
            };

            IDordanorRequestSpecifier dordanorGetContentRequestSpecifier = new DordanorGetContentRequestSpecifier
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.GetContent,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                },
                Payload = new DordanorGetContentRequestPayload
                {
                    InstallBase = installBaseIms,
                    RegistrationFile = specifier.RegistrationFile != null ? new List<RegistrationFile>{specifier.RegistrationFile} : null,
                    TargetLocation = specifier.ContentTargetLocation
                } as IDordanorRequestPayload
            };

            var dordanorResponse = await dordanorRequestSender.ProcessRequest(dordanorGetContentRequestSpecifier,
                cancellationToken,
                new Progress<DordanorRequestProgress>(ReportWorkItemProgress));

            if (dordanorResponse.Status != null)
            {
                // Overall success comes only from the reply's status; no per-content outcome is
                // checked here.
                overallSuccess = dordanorResponse.Status.IsSuccessful;
                statusList.Add(dordanorResponse.Status);

                // Contents are mapped back only when the reply has a payload holding at least one
                // content; otherwise the result carries an empty array.
                if (dordanorResponse.Payload != null && dordanorResponse.Payload.InstallBase.Contents.Count > 0)
                {
                    downloadedContents.AddRange(OrchestratorMapper.MapContentImsToContents((dordanorResponse.Payload).InstallBase.Contents));
                }
            }

            // The list holds at most one status here. For example, a failed reply status sets
            // overallSuccess to false, and the new status wraps that one child, with false passed
            // as the last argument.
            if (statusList.Count > 0)
            {
                status = new InPlant.Common.Status.Status(null, StatusType.Success, statusList, overallSuccess);
            }

            var workItemResult = new DownloadMultipleContentsWorkItemResult
            {
                Status = status,
                Contents = downloadedContents.ToArray()
            };

            return workItemResult;
        }

        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
            {
                // Forwards the sender's percentage, tagged with ServiceRequestId and this work
                // item's fixed name. Nothing is reported when no progress sink was given.
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "DownloadMultipleContentsWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
