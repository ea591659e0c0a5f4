/*
 * Sends one check-updates request to the DORDANOR sender for a platform's contents and returns the
 * requested contents plus any contents the response carries. ProcessAsync casts the generic
 * specifier and passes it to ProcessInternalAsync. ProcessInternalAsync stores the progress sink
 * in WorkItemProgress so that ReportWorkItemProgress can forward the sender's percent-complete
 * reports. The specifier's contents are mapped into a registration model keyed by the platform id,
 * then wrapped in a request header and payload and sent. The response status sets the overall
 * success flag and becomes the child of the returned group status.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PlatformInformation = Velledex.InPlant.InformationModel.Platform.PlatformInformation;
using CmsPackageBase = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    //Work Item to Request Content License to DORDANOR
    public class CheckContentLicenseWorkItem : OrchestratorWorkItemBase
    {
        #region Constructor

        public CheckContentLicenseWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        { }

        #endregion

        #region Work Item

        /// <summary>
        /// Process the specifier as an asynchronous method
        /// </summary>
        /// <param name="specifier">Specifies the parameters to the work item</param>
        /// <param name="userContext">Specifies the user authentication context</param>
        /// <param name="cancellationToken">Specifies the cancellation token to stop in-process work item</param>
        /// <param name="progress">Specifies the progress interface</param>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier,
            object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException when a different specifier type is passed.
            return await this.ProcessInternalAsync((CheckContentLicenseWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        #endregion Work Item

        #region Private Methods

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(CheckContentLicenseWorkItemSpecifier specifier, object userContext,
        CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Task.Delay returns an already cancelled task when the token is cancelled, so the
            // await throws there. Otherwise a zero delay completes at once and execution continues
            // synchronously.
            await Task.Delay(0, cancellationToken);

            // This must be assigned before the request is sent, because the sender's progress
            // callbacks read it through ReportWorkItemProgress.
            WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();
            var dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();

            var contents = specifier.Contents;
            // This default (in process, successful, no children) is returned unchanged when no
            // response status arrives.
            Common.Status.Status status = new Common.Status.Status(null, StatusType.InProcess, true);
            List<Common.Status.Status> statusList = new List<Common.Status.Status>();

            //Default the overall status
            var isAllContentsSuccessful = true;

            //Start with the requested content only.
            var outputContents = new List<Content>();
            // Requested contents always lead the output, and returned contents are appended after
            // them. For example, 2 requested and 3 returned give a result of 5 entries, with no
            // de-duplication.
            outputContents.AddRange(contents);

            //create the cms package contents list
            var packageContents = new List<CmsPackageBase.Content.Content>();
            // The same contents are converted to the information-model shape that
            // RegistrationInformation expects.
            packageContents.AddRange(OrchestratorMapper.MapContentsToContentIms(contents.ToList()));

            //Create the registration information
            var infoModel = new RegistrationInformation
            {
                PlatformInformation = new PlatformInformation
                {
                    SerialNumber = specifier.PlatformId                  
                },
                Contents = packageContents
            };
            
            //Create the Dordanor Check Updates Request Specifier
            var checkUpdatesRequestSpecifier = new DordanorCheckUpdatesRequestSpecifier
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.CheckUpdatesRequest,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                },
                Payload = new DordanorCheckUpdatesRequestPayload
                {
                    InstallBase = infoModel,
                    RegistrationFile = specifier.RegistrationFile != null ? new List<RegistrationFile> { specifier.RegistrationFile } : null,
                    Preregister = specifier.PreRegister
                }
            };

            //Make the request for content updates
            var dordanorResponse = await dordanorRequestSender.ProcessRequest(checkUpdatesRequestSpecifier, cancellationToken, 
                new Progress<DordanorRequestProgress>(ReportWorkItemProgress));
                        
            //Check if any of the content items are not successful
            if (dordanorResponse != null)
            {
                // When the response or its status is null, isAllContentsSuccessful stays true and
                // statusList stays empty. The result then carries the default status and only the
                // requested contents.
                if (dordanorResponse.Status != null)
                {
                    // The overall flag is taken wholly from the single response status. No
                    // per-content check is made here.
                    isAllContentsSuccessful = dordanorResponse.Status.IsSuccessful;
                    statusList.Add(dordanorResponse.Status);

                    // Returned contents are mapped back and appended only when a payload is
                    // present and its install base lists at least one content.
                    if (dordanorResponse.Payload != null && dordanorResponse.Payload.InstallBase.Contents.Count > 0)
                    {
                        outputContents.AddRange(OrchestratorMapper.MapContentImsToContents(dordanorResponse.Payload.InstallBase.Contents));
                    }
                }
            }
            
            //Create the group status
            if (statusList.Count > 0)
            {
                // The group status holds the response status as its only child and copies its
                // success flag.
                status = new Common.Status.Status(null, StatusType.InProcess, statusList, isAllContentsSuccessful);
            }

            //Return the results
            var result = new CheckContentLicenseWorkItemResult
            {
                Status = status,
                Contents = outputContents.ToArray()
            };

            return result;
        }

        /// <summary>
        /// The sender raises this through the Progress instance created for the request, which
        /// reports percentages on the captured context or the thread pool.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            // The property is copied to a local so that the null check and the Report call use the
            // same reference.
            var newProgress = WorkItemProgress;
            if (newProgress != null)
            {
                // The sender's percent value is forwarded with the request id and the fixed name
                // given here.
                newProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "DownloadMultipleContentsWorkItem", obj.PercentCompletedValue));
            }
        }

        #endregion Private Methods
    }

    //Result from running Check Content License
    public class CheckContentLicenseWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// Holds the requested contents first, followed by any contents mapped from the response.
        /// </summary>
        public Content[] Contents
        {
            get; set;
        }
    }

    //Specifier for running Check Content License
    public class CheckContentLicenseWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Sent as the serial number of the platform in the registration information.
        /// </summary>
        public string PlatformId
        {
            get; set;
        }

        /// <summary>
        /// Must not be null, because AddRange and the mapper both enumerate it.
        /// </summary>
        public Content[] Contents
        {
            get; set;
        }

        /// <summary>
        /// A null value sends a null registration file list rather than an empty one.
        /// </summary>
        public RegistrationFile RegistrationFile
        {
            get; set;
        }

        /// <summary>
        /// Copied directly into the request payload's Preregister flag.
        /// </summary>
        public bool PreRegister
        {
            get; set;
        }
    }

}
