/*
 * Fetches the default component picklist for one platform from a DORDANOR request sender and
 * packages it as a work item result. ProcessAsync casts the generic specifier and delegates to
 * ProcessInternalAsync, which builds a request header and a registration payload carrying only the
 * platform serial number, then sends it. While the request runs, DORDANOR progress updates are
 * relayed to the caller through the WorkItemProgress state that ProcessInternalAsync sets before
 * sending. The returned contents are mapped to a picklist array, and the response status is kept
 * only when it reports failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Work item that asks the DORDANOR for the default component picklist of one platform, identified
    /// by its serial number, and returns it together with the caller's registration file.
    /// </summary>
    public class GetPlatformProductPicklistWorkItem : OrchestratorWorkItemBase
    {
        public GetPlatformProductPicklistWorkItem(IUnityContainer container, ILogger logger) 
            : base(container, logger)
        {
        }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if the orchestrator passes any other specifier
            // type, so this work item must be paired with
            // GetPlatformProductPicklistWorkItemSpecifier.
            return await ProcessInternalAsync((GetPlatformProductPicklistWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(GetPlatformProductPicklistWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // If the token is already cancelled, Task.Delay returns a cancelled task and the await
            // throws before any state is touched.
            await Task.Delay(0, cancellationToken);

            // Stored before the request is sent so that ReportWorkItemProgress can forward DORDANOR
            // progress callbacks to the caller.
            WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();

            // The sender is resolved from the container on every call rather than held in a field.
            var ecSender = Container.Resolve<IDordanorRequestSender>();

            // DORDANOR Request Header
            var dordanorReqHeader = new DordanorRequestHeader
            {
                RequestId = Guid.NewGuid(),
                RequestType = DordanorRequestType.GenericBusinessTransaction,
                AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                IsResposeRequired = true,
                TimeStamp = DateTime.Now,
            };

            // The request carries an empty content list; only the serial number in
            // PlatformInformation identifies what the DORDANOR should return.
            var specifierInput = new DordanorGetDefaultComponentsRequestSpecifier
            {
                Header = dordanorReqHeader,
                Payload = new DordanorRegisterComponentsRequestPayload
                {
                    InstallBase = new RegistrationInformation
                    {
                        Contents = new List<Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content>()
                        // Add platform information
                        ,PlatformInformation = new PlatformInformation()
                        {
                            SerialNumber = specifier.PlatformId
                        }
                    }
                }
            };   

            // Each DORDANOR progress report is passed to ReportWorkItemProgress through a new
            // Progress instance, which uses the synchronization context captured when it is
            // created.
            var response = await ecSender.ProcessRequest(specifierInput, cancellationToken, new Progress<DordanorRequestProgress>(ReportWorkItemProgress));

            var responseContent = new List<Content>();

            // When the payload is null or its contents are empty, responseContent stays an empty
            // list, so Picklist becomes an empty array rather than null.
            if (response.Payload != null && response.Payload.InstallBase.Contents.Count > 0)
                responseContent = OrchestratorMapper.MapContentImsToContents(response.Payload.InstallBase.Contents);

            // Defaults to success and is replaced only by a response status that is non-null and
            // unsuccessful; a non-null successful response status is therefore discarded.
            var responseStatus = new Status(null, StatusType.Success, true);

            if (response.Status != null && !response.Status.IsSuccessful)
                responseStatus = response.Status;

            // Mapping

            var result = new GetPlatformProductPicklistWorkItemResult()
            {
                Status = responseStatus,
                Picklist = responseContent.ToArray(),
                RegistrationFile = specifier.RegistrationFile
            };

            return result;
        }

        /// <summary>
        /// Does nothing when no progress sink was supplied; otherwise it forwards the DORDANOR
        /// percentage unchanged, tagged with this service request's id.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, nameof(SubmitPlatformRegistrationFileWorkItem), obj.PercentCompletedValue));
        }
    }
}
