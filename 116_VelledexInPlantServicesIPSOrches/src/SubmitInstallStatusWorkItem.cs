/*
 * Reports a platform's installed CMS packages to the Dordanor service as a content-delivery status
 * of type End, and turns the response into a work item result. ProcessAsync casts the generic
 * specifier and passes it to ProcessInternalAsync. That method builds one install-base request
 * from the specifier's contents, sends it through the resolved IDordanorRequestSender, waits for
 * it and folds any failure into a Status. While the request runs, ReportWorkItemProgress forwards
 * the sender's progress through the reporter stored in WorkItemProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using CmsContent = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class SubmitInstallStatusWorkItem : OrchestratorWorkItemBase
    {
        #region Constructors

        public SubmitInstallStatusWorkItem(IUnityContainer container, ILogger logger) : base(container, logger)
        {
        }

        #endregion

        #region Overridden Methods

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(
            OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken,
            IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if the orchestrator passes a specifier of
            // another type.
            return await ProcessInternalAsync((SubmitInstallStatusWorkItemSpecifier) specifier, userContext,
                cancellationToken, progress);
        }

        #endregion

        #region Methods

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(
            SubmitInstallStatusWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken,
            IProgress<OrchestratorProgressInfo> progress)
        {
            // Stored before the request is sent, because the ReportWorkItemProgress callback only
            // receives the Dordanor progress object and reaches the caller's reporter through this
            // property.
            WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();
            IDordanorRequestSender dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();

            // When Contents is null or empty, no request is sent and this status is returned as
            // is.
            var status = new Status(null, StatusType.Error, true);
            var tasks = new List<Task<DordanorResponse>>();
            var errorMessage = string.Empty;
            var unsuccessfulTasksStatusList = new List<Status>();
            var unsuccessfulCount = 0;
            // Collector all the cms packages required to install in current platform
            if (specifier.Contents != null && specifier.Contents.Any())
            {
                // The platform id serves as both the system id and the serial number.
                var installBase = new RegistrationInformation
                {
                    SystemId = specifier.PlatformId,
                    PlatformInformation = new PlatformInformation
                    {
                        SerialNumber = specifier.PlatformId
                    },
                    Contents = new List<CmsContent>()
                };

                // Packages marked FutureVersion are left out, and every other package is reported
                // as Installed whatever its status was; for example, contents with statuses
                // Installed, FutureVersion and Installed give an install base of two packages.
                foreach (var content in specifier.Contents.Where(x => x.ContentStatus != ContentStatus.FutureVersion))
                {
                    var registrationContent = Mapper.Map<Common.DataTransferObjects.Content, CmsContent>(content);
                    registrationContent.ContentStatus = (int)ContentStatus.Installed;
                    installBase.Contents.Add(registrationContent);
                }

                // Each submission gets a new request id and asks for a response, which the result
                // handling below reads.
                var requestSpecifier = new DordanorContentdeliveryStatusRequestSpecifier
                {
                    Header = new DordanorRequestHeader
                    {
                        RequestId = Guid.NewGuid(),
                        RequestType = DordanorRequestType.ContentDeliveryStatus,
                        AuthenticationCredentials =
                            OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                        IsResposeRequired = true,
                        TimeStamp = DateTime.Now
                    },
                    Payload = new DordanorContentdeliveryStatusRequestPayload
                    {
                        InstallBase = installBase
                    },
                    ContentDeliveryStatusType = DordanorContentDeliveryStatusTypes.End
                };
                
                var task = dordanorRequestSender.ProcessRequest(requestSpecifier, cancellationToken,
                    new Progress<DordanorRequestProgress>(ReportWorkItemProgress));

                tasks.Add(task);
            }

            if (tasks.Any())
            {
                // WhenAll rethrows if the request faulted or was cancelled, so the loop below only
                // reads results of requests that finished.
                await Task.WhenAll(tasks.ToArray()).ConfigureAwait(false);
                foreach (var task in tasks)
                {
                    if (task.IsCompleted)
                    {
                        var result = task.Result;
                        if (result.Status != null)
                        {
                            if (!result.Status.IsSuccessful)
                            {
                                // Only the first failure's StatusData becomes the error message,
                                // and only when it is a string; later failures are added to the
                                // list but leave the message unchanged.
                                if (result.Status.StatusData is string && unsuccessfulCount == 0)
                                {
                                    errorMessage = (string) result.Status.StatusData;
                                }
                                unsuccessfulTasksStatusList.Add(result.Status);
                                unsuccessfulCount++;
                            }
                        }
                    }
                }
                // The last argument is true only when no response reported failure; a response
                // whose Status is null is not counted as a failure.
                status = new Status(errorMessage, StatusType.Error, unsuccessfulTasksStatusList, unsuccessfulCount == 0);
            }

            return new SubmitInstallStatusWorkItemResult
            {
                Status = status,
                PlatformId = specifier.PlatformId,
                Contents = specifier.Contents,
                RegistrationFile = specifier.RegistrationFile
            };
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Converts the sender's percentage into orchestrator progress tagged with the service
        /// request id, and does nothing when the caller supplied no reporter.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId,
                    "SubmitPlatformRegistrationFileWorkItem", obj.PercentCompletedValue));
            }
        }

        #endregion
    }
}
