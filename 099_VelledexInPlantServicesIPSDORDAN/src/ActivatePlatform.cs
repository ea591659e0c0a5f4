/*
 * Sends a platform activation request to the cloud service and turns the reply into a
 * DordanorResponse. When install-base platform information is present, ProcessTask resolves and
 * validates the serial number first. It then forces the request type to ActivatePlatform and maps
 * the request through CloudServicesObjectMapper. It sends the request through a
 * CloudServicesCryptography resolved from the container and maps the reply back. Progress is
 * reported at 50 before the cloud call and at 100 after it. Exceptions raised inside the try
 * block, cancellation included, are logged and returned as a failed status instead of being
 * thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using System.Threading;
using VelledexCloudServices = Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class ActivatePlatform : Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks.IActivatePlatform
    {
        #region constructor
        public ActivatePlatform(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Resolves the logger from the given container; the same container later supplies the
        /// cloud client used by ProcessTask.
        /// </summary>
        public ActivatePlatform(IUnityContainer container)
        {
            _container = container;
            _logger = _container.Resolve<IDordanorLogger>();
        }
        #endregion

        #region Task Interface
        public async Task<Interfaces.Specifiers.DordanorResponse> ProcessTask(DordanorActivatePlatformRequestSpecifier requestSpecifier, Interfaces.Specifiers.DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // Kept in a field so the catch block and the invalid-platform message can prefix their
            // output with it.
            _infoId = requestSpecifier.Header.LogId;
            // Header with an empty ResponseId that echoes the request id; it is reattached at the
            // end if the mapped response comes back without one.
            var responseSpecifierHeader = new Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorResponseHeader() { ResponseId = System.Guid.Empty, RequestId = requestSpecifier.Header.RequestId, IsComplete = false };
            var responseSpecifier = new Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorResponse()
            {
                Header = responseSpecifierHeader
            };

            try
            {
                // Cancellation is checked only here, before any work; a cancelled token lands in
                // the catch below and comes back as a failed status.
                cancellationToken.ThrowIfCancellationRequested();

                if (requestSpecifier.Header == null) { throw new Exception(DordanorResponseMessages.NullOrEmptyRequestHeader.Code); }
                // Runs only when both InstallBase and PlatformInformation are set; the resolved
                // number overwrites the payload value, so the invalid-platform message later
                // reports the resolved number.
                if (requestSpecifier.Payload.InstallBase != null && requestSpecifier.Payload.InstallBase.PlatformInformation != null)
                {
                    // resolve serial number
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);

                    // check if valid
                    Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);
                }

                // reset request to the official content type since this is registration request.
                requestSpecifier.Header.RequestType = Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorRequestType.ActivatePlatform;

                var requestFiles = new VelledexCloudServices.RequestContent[0];

                var request = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
                // Any contents the mapper produced are replaced by an empty array, so the
                // activation request carries no files; a null value is left unchanged.
                if (request.RequestPayLoad.SystemInformation.RequestContents != null)
                {
                    // level set. get the request contents out until it has something.
                    request.RequestPayLoad.SystemInformation.RequestContents = requestFiles;
                }

                // Half-way progress marks the request as sent and waiting for the cloud reply.
                progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 50, Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorRequestState.AwaitingResponse));

                // The cloud client is resolved from the container on each call, and ProcessRequest
                // is used here rather than ProcessRequestWithCrypto.
                var response = await _container.Resolve<CloudServicesCryptography>().ProcessRequest(request);

                // The mapped response replaces the local one, header included, which is why the
                // header is checked again after the try block.
                responseSpecifier = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, response);
                if (!responseSpecifier.Status.IsSuccessful)
                {
                    responseSpecifier.Status = CloudServicesObjectMapper.MapFailedResponseMessageString(requestSpecifier.Header.RequestType, responseSpecifier.Status);
                    // handle wrong SN
                    if (responseSpecifier.Status.StatusData != null)
                    {
                        string msg = responseSpecifier.Status.StatusData.ToString();
                        // For example, a status text containing ':' followed by the
                        // InvalidPlatform code gets the serial number appended and is rewrapped as
                        // "<logId>, <status text> <serial>".
                        if (msg.Contains(":" + DordanorResponseMessages.InvalidPlatform.Code))
                        {
                            msg = string.Format("{0} {1}", msg, requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                            responseSpecifier.Status = DordanorResponseMessages.FailedMessageData(_infoId + ", " +  msg);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception itself goes into the failed status, so its details reach the
                // caller, and it is also logged under the stored log id.
                responseSpecifier.Status = DordanorResponseMessages.FailedMessageData(e);
                this._logger.LogException(_infoId, e);
            }

            if (responseSpecifier.Header == null)
            {
                responseSpecifier.Header = responseSpecifierHeader;
            }

            // Reached on both the success and failure paths, so completion is reported and
            // IsComplete is set either way.
            progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 100, Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorRequestState.Complete));
            responseSpecifier.Header.IsComplete = true;
            return responseSpecifier;

        }

        #endregion

        #region private properties
        private IDordanorLogger _logger;
        private IUnityContainer _container;

        private string _infoId =  string.Empty;
        #endregion

    }
}
