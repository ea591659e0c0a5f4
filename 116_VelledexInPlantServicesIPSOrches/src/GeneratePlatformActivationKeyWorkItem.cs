/*
 * Maps a registration file into a synchronous platform-activation request and sends it through a
 * request sender resolved from the container. It then packs the reply's status and first content
 * item into a work-item result. Sender progress reaches the orchestrator through
 * ReportWorkItemProgress, which uses the sink stored in WorkItemProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GeneratePlatformActivationKeyWorkItem: OrchestratorWorkItemBase
    {
        public GeneratePlatformActivationKeyWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {

        }

        /// <summary>
        /// Casts to GeneratePlatformActivationKeyWorkItemSpecifier, so any other specifier type
        /// throws InvalidCastException before any work starts.
        /// </summary>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            var result = await this.ProcessInternalAsync((GeneratePlatformActivationKeyWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
            return result;
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(GeneratePlatformActivationKeyWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            await Task.Delay(0,cancellationToken);
            // The sink is stored before the request is sent so ReportWorkItemProgress can forward
            // sender updates; a null sink means those updates are dropped.
            this.WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();

            // Get the request sender
            var requestSender = this.Container.Resolve<IDordanorRequestSender>();

            // Map the RegistrationInformation
            var registrationInformation = OrchestratorMapper.MapRegistrationFileToRegistrationInformation(specifier.RegistrationFile);

            // Create request specifier
            var requestSpecifier = new DordanorActivatePlatformRequestSpecifier
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.Synchronous,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now,
                },
                Payload = new DordanorActivatePlatformRequestPayload
                {
                    InstallBase = registrationInformation
                }
            };

            // Each DordanorRequestProgress the sender reports goes through a Progress<T> wrapping
            // ReportWorkItemProgress, which posts to any synchronization context captured here.
            var requestRespond = await requestSender.ProcessRequest(requestSpecifier,cancellationToken, new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));

            // Map the response
            var response = requestRespond;
            // Success is the default and is replaced only by a non-null reply status whose
            // IsSuccessful is false, so a missing status still yields success.
            Status returnStatus = new Status(null, StatusType.Success, true);

            if (response.Status != null && response.Status.IsSuccessful == false)
            {
                returnStatus = response.Status;
            }

            // When the reply has no content, the result carries this newly constructed empty
            // Content rather than null.
            List<Velledex.InPlant.Common.DataTransferObjects.Content> contents = new List<Common.DataTransferObjects.Content>();
            Velledex.InPlant.Common.DataTransferObjects.Content content = new Common.DataTransferObjects.Content();

            // Only the first mapped item is kept: three content entries in the install base yield
            // a result holding just the first.
            if (response.Payload != null && response.Payload.InstallBase.Contents.Count > 0)
            {
                contents = OrchestratorMapper.MapContentImsToContents(response.Payload.InstallBase.Contents);
                content = contents.ToArray()[0];
            }


            var result = new GeneratePlatformActivationKeyWorkItemResult
            {
                Status = returnStatus,
                Content = content
            };

            return result;
        }

        /// <summary>
        /// Tags the sender's percentage with ServiceRequestId and the work item name; nothing is
        /// reported when no sink was supplied.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (this.WorkItemProgress != null)
            {
                this.WorkItemProgress.Report(new OrchestratorProgressInfo(this.ServiceRequestId, "GeneratePlatformActivationKeyWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
