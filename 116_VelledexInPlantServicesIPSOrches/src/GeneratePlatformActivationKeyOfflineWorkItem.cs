using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.Platform.PlatformServiceManager;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Work item that asks the DORDANOR service to activate a platform that has no connection, using a
    /// key supplied by the caller, and returns the generated key content.
    /// </summary>
    public class GeneratePlatformActivationKeyOfflineWorkItem : OrchestratorWorkItemBase
    {
        public GeneratePlatformActivationKeyOfflineWorkItem(IUnityContainer container, ILogger logger) : base(container, logger)
        {
        }

        /// <summary>
        /// The specifier must be a GeneratePlatformActivationKeyOfflineWorkItemSpecifier, or the
        /// cast throws InvalidCastException.
        /// </summary>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            return await ProcessInternalAsync((GeneratePlatformActivationKeyOfflineWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(GeneratePlatformActivationKeyOfflineWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Yields once and observes the token, so cancellation before any work throws
            // TaskCanceledException.
            await Task.Delay(0, cancellationToken);
            // Stored so that ReportWorkItemProgress can forward DORDANOR progress; it may be null.
            this.WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();

            var dordanorRequestSender = this.Container.Resolve<IDordanorRequestSender>();

            // map the activation key
            var registrationInformationOfflinePlatform = OrchestratorMapper.MapActivationKeyToRegistrationInformation(specifier.PlatformId, specifier.ActivationKey);

            // map the user context to the activate platform request specifier object
            var activatePlatformRequestSpecifier = new DordanorActivatePlatformRequestSpecifier
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.ActivatePlatformRequest,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                },
                Payload = new DordanorActivatePlatformRequestPayload
                {
                    InstallBase = registrationInformationOfflinePlatform
                }
            };

            // The request object is used directly; this only renames it for the send call.
            var dordanorRequestSpecifier = activatePlatformRequestSpecifier;

            // Set the content type of the first content in the DORDANOR request specifier
            if (registrationInformationOfflinePlatform.Contents != null)
            {
                // Only the first entry is retyped, and a non-null but empty Contents list throws
                // here.
                registrationInformationOfflinePlatform.Contents[0].ContentTypeDetail.ContentType = CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType.AlarmEventHistory;
            }

            // execute the DORDANOR request
            var dordanorResponse = await dordanorRequestSender.ProcessRequest(dordanorRequestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));

            Status status = new Status(null, StatusType.Error, true);
            if (dordanorResponse.Status != null)
            {
                status = dordanorResponse.Status;
            }

            //Set the content 
            List<Content> contents = new List<Content>();
            Content content = new Content();
            // InstallBase is dereferenced without a check, so a payload that has no InstallBase
            // throws NullReferenceException.
            if (dordanorResponse.Payload != null && dordanorResponse.Payload.InstallBase.Contents != null)
            {
                contents = OrchestratorMapper.MapContentImsToContents(dordanorResponse.Payload.InstallBase.Contents);
                // Only the first mapped content is returned. Without response contents the result
                // holds a new, empty Content.
                content = contents.Count > 0 ? contents[0] : content;
            }

            GeneratePlatformActivationKeyOfflineWorkItemResult result = new GeneratePlatformActivationKeyOfflineWorkItemResult
            {
                Status = status,
                Content = content //generated offline activation key content
            };

            return result;
        }

        /// <summary>
        /// Converts DORDANOR progress into orchestrator progress under a fixed work item name and keeps
        /// its percentage value.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            // No progress was passed to ProcessAsync, so updates are dropped.
            if (this.WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(this.ServiceRequestId, "GeneratePlatformActivationKeyWorkItem", obj.PercentCompletedValue));
            }
        }

    }
}
