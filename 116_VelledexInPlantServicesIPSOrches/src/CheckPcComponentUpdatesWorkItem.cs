using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;
using System.Threading.Tasks;
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Work item to check pc component updates.
    /// </summary>
    public class CheckPcComponentUpdatesWorkItem : OrchestratorWorkItemBase
    {
        #region constructors

        /// <summary>
        /// Work item constructor with parameters (for injection)
        /// </summary>
        /// <param name="container"></param>
        /// <param name="logger"></param>
        public CheckPcComponentUpdatesWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger) { }

        #endregion

        #region OrchestratorWorkItemBase

        /// <summary>
        /// Process the Work Item
        /// </summary>
        /// <param name="specifier"></param>
        /// <param name="userContext"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken,
            IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if the caller passes a specifier of any other
            // type, so this work item only accepts its own specifier.
            return await ProcessInternalAsync((CheckPcComponentUpdatesWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Internal processing of work item
        /// </summary>
        /// <param name="specifier"></param>
        /// <param name="userContext"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(CheckPcComponentUpdatesWorkItemSpecifier specifier, object userContext,
            CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            #region local vars
            List<Content> targetedContentBag;
            #endregion

            // reference progress reporting delegate to work item
            WorkItemProgress = progress;

            // Checked before any service is resolved or request built, so an already cancelled run
            // does no work.
            cancellationToken.ThrowIfCancellationRequested();

            // create dordanor request sender
            IDordanorRequestSender dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();
            // Starts empty so the result always carries an array, even when no request is sent or
            // the response has no payload.
            targetedContentBag = new List<Content>();
            // Success is the default outcome; it is replaced only by a failing status from the
            // response, so a skipped request still reports success.
            Status processStatus = new Status(null, StatusType.Success, true);

            RegistrationFile registrationFile = specifier.RegistrationFile;
            // Without a registration file or a system id no request is sent, and the result
            // carries the default success status with no contents.
            if (registrationFile != null
                && !string.IsNullOrEmpty(registrationFile.SystemId))
            {
                // Convert this RegisterFileDto object into an RegistrationInformation InformationModel object
                RegistrationInformation registrationInformation = OrchestratorMapper.MapRegistrationFileToRegistrationInformation(registrationFile);

                // build an dordanor request
                DordanorCheckUpdatesRequestSpecifier dordanorCheckUpdatesRequestSpecifier = new DordanorCheckUpdatesRequestSpecifier()
                {
                    Header = new DordanorRequestHeader
                    {
                        RequestId = Guid.NewGuid(),
                        RequestType = DordanorRequestType.ContentsUpdateCheck,
                        AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                        IsResposeRequired = true,
                        TimeStamp = DateTime.Now
                    },
                    Payload = new DordanorCheckUpdatesRequestPayload
                    {
                        InstallBase = registrationInformation
                    }
                };

                // hit dordanor system
                IDordanorRequestSpecifier dordanorRequestSpecifier = dordanorCheckUpdatesRequestSpecifier;

                // Each progress update from the request sender is relayed through
                // ReportWorkItemProgress to the caller's reporter.
                DordanorResponse dordanorResponse =
                    await dordanorRequestSender.ProcessRequest(dordanorRequestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>(ReportWorkItemProgress));

                // A null status or a successful one leaves the default success in place, and the
                // payload is still processed even when the status failed.
                if (dordanorResponse.Status != null
                    && !dordanorResponse.Status.IsSuccessful)
                {
                    // grab the status of this response
                    processStatus = dordanorResponse.Status;
                }

                // process a response if it exists
                if (dordanorResponse.Payload != null)
                {
                    // the DordanorResponse should contain a payload (contents information model in InstallBase)
                    // iterate the contents and return a list of content dtos from the found content ims.
                    string platformId = !string.IsNullOrEmpty(registrationFile.SystemId) ? registrationFile.SystemId : dordanorResponse.Payload.InstallBase.PlatformInformation.SerialNumber;

                    // build the set of content
                    IEnumerable<Content> targetedContentDtos =
                        OrchestratorMapper.MapContentImsToTargetedContents(dordanorResponse.Payload.InstallBase.Contents, platformId);

                    // aggregate the content
                    targetedContentBag.AddRange(targetedContentDtos);
                }
            }

            // build the work item result
            var result = new CheckPcComponentUpdatesWorkItemResult();
            // The registration file and local contents are passed back unchanged so the caller
            // gets the PC's details alongside the targeted content.
            result.RegistrationFile = specifier.RegistrationFile;
            result.Status = processStatus;
            //set LocalContents to specifier's LocalContents
            result.LocalContents = specifier.LocalContents;

            // build the results
            result.Contents = targetedContentBag.ToArray();

            return result;
        }

        #endregion
        /// <summary>
        /// Reports the work item specific progress.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            // A caller may pass no progress reporter, in which case updates are dropped.
            if (WorkItemProgress != null)
            {
                // The percentage from the request sender is forwarded as is, labelled with this
                // work item's name and request id.
                WorkItemProgress.Report(new OrchestratorProgressInfo(this.ServiceRequestId, "CheckPcComponentUpdatesWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
