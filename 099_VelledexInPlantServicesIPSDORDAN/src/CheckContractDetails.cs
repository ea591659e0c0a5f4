/*
 * Fetches the service contract details for one installed platform from the cloud service and
 * returns them as a DordanorResponse. ProcessTask resolves the request's serial number to its
 * parent and validates it. It then tags the request as ContractDetails, maps it to a cloud request
 * and sends it through CloudServicesCryptography, resolved from the Unity container, and maps the
 * reply back. A successful reply is trimmed to its single contract-details content, and failures
 * become failure statuses. On every path the header is marked complete and progress is reported at
 * 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class CheckContractDetails : ICheckUpdates
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public CheckContractDetails(IDordanorLogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Takes the container that ProcessTask later uses to resolve CloudServicesCryptography, so
        /// the container must supply IDordanorLogger as well.
        /// </summary>
        public CheckContractDetails(IUnityContainer container)
        {
            this._container = container;
            this._logger = this._container.Resolve<IDordanorLogger>();
        }

        #region IDordanorTask Interface

        /// <summary>
        /// Process task
        /// </summary>
        /// <param name="requestSpecifier">Request Specifier Information</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progress">Progress Interface</param>
        /// <param name="userContext">User Context</param>
        /// <returns>Response</returns>
        public async Task<DordanorResponse> ProcessTask(Interfaces.Specifiers.DordanorCheckUpdatesRequestSpecifier requestSpecifier, Interfaces.Specifiers.DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {

            // Kept in a field so the logging in the catch block uses the same id as the rest of
            // this request.
            this._infoId = requestSpecifier.Header.LogId;

            DordanorResponseHeader headerInfo;
            DordanorResponse response;

            // Built before the try so that the catch path and the closing null check have a header
            // tied to the caller's RequestId.
            headerInfo = new Interfaces.Specifiers.DordanorResponseHeader();
            headerInfo.ResponseId = Guid.Empty;
            headerInfo.RequestId = requestSpecifier.Header.RequestId;
            headerInfo.IsComplete = false;

            response = new Interfaces.Specifiers.DordanorResponse();
            response.Header = headerInfo;

            try
            {
                // check for cancellation
                cancellationToken.ThrowIfCancellationRequested();

                // With no payload or install base nothing is sent, and the initial response is
                // returned as complete with its status untouched.
                if (requestSpecifier.Payload != null && requestSpecifier.Payload.InstallBase != null)
                {
                    // The parent serial number replaces the request's own, so validation, the log
                    // line and the mapped cloud request all see the parent value.
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                    Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);

                    // Log Information
                    this._logger.LogInfo(this._infoId, string.Format("Check Support:{0}", requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber));

                    // set the request type
                    requestSpecifier.Header.RequestType = Interfaces.Specifiers.DordanorRequestType.ContractDetails;

                    // convert the request specifier into a Cloud Services request
                    var cloudDeliveryRequest = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);

                    // resolve the contract information
                    var cloudServices = this._container.Resolve<CloudServicesCryptography>();
                    var cloudServicesResponse = await cloudServices.ProcessRequest(cloudDeliveryRequest);

                    // convert to Response
                    response = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, cloudServicesResponse);

                    // update response and report completion
                    if (response.Status.IsSuccessful)
                    {
                        if (response.Payload != null && response.Payload.InstallBase != null && response.Payload.InstallBase.Contents != null)
                        {
                            // SingleOrDefault gives null when no content has type ContractDetails
                            // and throws when more than one has, which the catch turns into a
                            // failure status; contents [Software, ContractDetails] leave c as the
                            // second item.
                            Content c = response.Payload.InstallBase.Contents.SingleOrDefault(sc => sc.ContentTypeDetail.ContentType == ContentType.ContractDetails);

                            if (c != null)
                            {
                                response.Payload.InstallBase.Contents = new List<Content> { c };
                            }
                            else if (response.Status.StatusData.ToString().Contains("052"))
                            {
                                // Reached only when a successful reply has no contract entry and
                                // its status data text contains "052"; otherwise the successful
                                // mapped status stays.
                                response.Status = DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.ParseCode(DordanorResponseMessages.ServiceContractDoesNotExist));
                            }
                        }
                    }
                    else
                    {
                        // Any unsuccessful mapped status is replaced with this single failure, so
                        // the cloud's own status does not reach the caller.
                        response.Status = DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToGetServiceContract));
                    }
                }
            }
            catch (Exception exception)
            {
                // Cancellation lands here too, because ThrowIfCancellationRequested throws
                // OperationCanceledException inside the try.
                response.Status = DordanorResponseMessages.FailedMessageData(exception);

                // log the exception
                this._logger.LogException(this._infoId, exception);
            }

            if (response.Header == null)
            {
                response.Header = headerInfo;
            }

            response.Header.IsComplete = true;
            // Reported as completed at 100 whether the request succeeded or failed.
            progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 100, Interfaces.Specifiers.DordanorRequestState.requestCompleted));

            return response;
        }
        #endregion


         #region Private Members

        private IUnityContainer _container = null;
        IDordanorLogger _logger = null;

        private string _infoId = string.Empty;
        #endregion
    }
}
