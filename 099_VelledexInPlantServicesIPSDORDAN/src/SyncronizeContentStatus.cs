/*
 * Reports a content delivery status for an installed platform to the cloud service and returns a
 * DordanorResponse whose status says only whether the update succeeded. ProcessTask resolves the
 * serial number to its parent and maps the request and its ContentDeliveryStatusType into a
 * ContentDeliveryStatusRequest. It sends that request through CloudServicesCryptography, resolved
 * from the task's container. A boolean result gathers the outcome of the call or of any exception,
 * and the final status is set from it alone; no progress is reported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class SyncronizeContentStatus : IUpdateContentDeliveryStatus
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public SyncronizeContentStatus(IDordanorLogger logger)
        {
            // With no container given, the task uses a new one of its own, from which ProcessTask
            // builds the cloud service.
            this._container = new UnityContainer();
            this._logger = logger;
        }

        /// <summary>
        /// Shares the caller's container, which must supply IDordanorLogger and, later,
        /// CloudServicesCryptography.
        /// </summary>
        public SyncronizeContentStatus(IUnityContainer container)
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
        public async Task<DordanorResponse> ProcessTask(DordanorContentdeliveryStatusRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {

            this._infoId = requestSpecifier.Header.LogId;

            // Serial resolution happens before the try, so the echoed install base below already
            // carries the parent serial number.
            if (requestSpecifier.Payload.InstallBase != null && requestSpecifier.Payload.InstallBase.PlatformInformation != null)
            {
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
            }

            DordanorResponseHeader headerInfo;
            DordanorResponse response;
            DordanorContentdeliveryStatusResponsePayload payLoad;

            headerInfo = new Interfaces.Specifiers.DordanorResponseHeader();
            headerInfo.ResponseId = Guid.Empty;
            headerInfo.RequestId = requestSpecifier.Header.RequestId;
            headerInfo.IsComplete = false;

            response = new DordanorResponse();
            response.Header = headerInfo;
            // The payload echoes the request's install base, so a call that fails before
            // MapResponse still returns the platform the status was meant for.
            payLoad = new DordanorContentdeliveryStatusResponsePayload();
            payLoad.InstallBase = requestSpecifier.Payload.InstallBase;
            response.Payload = payLoad;

            // Starts true and is cleared by an unsuccessful mapped status or by any exception,
            // cancellation included.
            var result = true;
            try
            {
                // check for cancellation
                cancellationToken.ThrowIfCancellationRequested();

                requestSpecifier.Header.RequestType = Interfaces.Specifiers.DordanorRequestType.SyncronizeContentStatus;

                // convert the request specifier into a Cloud Services request
                var cloudDeliveryRequest = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);

                // Cloud specific requests to update the status
                var contentdeliveryStatusRequest = new ContentDeliveryStatusRequest();
                // The status type goes on the wrapper request, beside the mapped cloud request it
                // wraps, not inside it.
                contentdeliveryStatusRequest.ContentDeliveryStatusType = CloudServicesObjectMapper.MapContentDeliveryStatusType(requestSpecifier.ContentDeliveryStatusType);
                contentdeliveryStatusRequest.Request = cloudDeliveryRequest;

                var cloudServices = this._container.Resolve<CloudServicesCryptography>();
                var deliveryStatusResponse = await cloudServices.ProcessDeliveryStatus(contentdeliveryStatusRequest);

                // Only the inner Response of the delivery status reply is mapped; its Status
                // decides the result and is then overwritten below.
                response = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, deliveryStatusResponse.Response);
                result = response.Status.IsSuccessful == true;
                
            }
            catch (Exception exception)
            {
                this._logger.LogException(this._infoId, exception);
                result = false;
            }
            if (result == false)
            {
                // The log line carries the parsed code, while the failure status is built from the
                // raw FailedToUpdateContentStatus value.
                this._logger.LogInfo(this._infoId, DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToUpdateContentStatus));
                response.Status = DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.FailedToUpdateContentStatus);
            }
            else
            {
                // A fresh success status replaces whatever MapResponse produced, so any message
                // data from the cloud is dropped.
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }


            // If the mapped response came back without a header, the prebuilt one with the
            // caller's RequestId is used instead.
            if (response.Header == null)
            {
                response.Header = headerInfo;
            }

            response.Header.IsComplete = true;
            return response;


        }
        #endregion


        #region Private Members
        IUnityContainer _container = null;

        IDordanorLogger _logger = null;
        private string _infoId = string.Empty;
        #endregion
    }
}
