/*
 * Sends a content-delivery-status request for an install base to the cloud service and returns a
 * response to the caller. ProcessTask resolves the platform serial number to its parent, maps the
 * request, and may replace the response's content list through UpdateInstalledVersion. It then
 * sends the request through CloudServicesCryptography, which it resolves from the Unity container,
 * and maps the reply. If an exception occurs or the reply is unsuccessful, the install base in the
 * current response payload is saved locally through DordanorContentRepo.
 */
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Velledex.InPlant.Services.IPS.DORDANOR.ContentHandler.SpecialVersion;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CmsPackageContent = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
    {
    public class UpdateContentDeliveryStatus : IUpdateContentDeliveryStatus
        {
        IDordanorLogger _logger;
        IUnityContainer _container;
        /// <summary>
        /// Holds the current request's log id, which keys every log entry; each ProcessTask call
        /// overwrites it, so it is shared across calls on one instance.
        /// </summary>
        string _infoId = string.Empty;

        /// <summary>
        /// Sets only the logger; ProcessTask resolves CloudServicesCryptography from _container,
        /// which only the other constructor sets.
        /// </summary>
        public UpdateContentDeliveryStatus(IDordanorLogger logger)
            {
            this._logger = logger;
            }

        public UpdateContentDeliveryStatus(IUnityContainer container)
            {
            _container = container;
            _logger = container.Resolve<IDordanorLogger>();
            }

        public async Task<DordanorResponse> ProcessTask(DordanorContentdeliveryStatusRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
            {
            _infoId = requestSpecifier.Header.LogId;
            bool fail = false;
            // Kept so it can be put back at the end if the mapped cloud response carries no
            // header.
            DordanorResponseHeader header = new DordanorResponseHeader()
                {
                ResponseId = Guid.Empty,
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
                };
            // The payload is given the request's InstallBase, so the failure path can save it even
            // if no cloud reply is mapped.
            DordanorResponse dordanorResponse = new DordanorResponse()
                {
                Header = header,
                Payload = new DordanorContentdeliveryStatusResponsePayload()
                    {
                    InstallBase = requestSpecifier.Payload.InstallBase
                    }
                };
            try
                {
                cancellationToken.ThrowIfCancellationRequested();

                // The parent serial number is written back into the request, so both the mapped
                // cloud request and the installed-version lookup use it.
                if (requestSpecifier.Payload.InstallBase != null && requestSpecifier.Payload.InstallBase.PlatformInformation != null)
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = LocalRepository.Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);

                // Set before MapRequest, and the same value is later passed to MapResponse.
                requestSpecifier.Header.RequestType = DordanorRequestType.ContentDeliveryStatus;
                Request request = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
                if (requestSpecifier.Payload != null && requestSpecifier.Payload.InstallBase != null && requestSpecifier.Payload.InstallBase.Contents != null)
                    {
                    List<CmsPackageContent> contents = null;
                    // A failed lookup is logged and ignored; contents stays null and the existing
                    // list is kept.
                    try
                        {
                        UpdateInstalledVersion updateInstalledVersion = new UpdateInstalledVersion();
                        contents = await updateInstalledVersion.SetListException(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber, dordanorResponse.Payload.InstallBase.Contents);
                        }
                    catch (Exception ex)
                        {
                        _logger.LogException(_infoId, ex);
                        }
                    if (contents != null)
                        dordanorResponse.Payload.InstallBase.Contents = contents;
                    }
                ContentDeliveryStatusRequest contentDeliveryStatusRequest = new ContentDeliveryStatusRequest()
                    {
                    ContentDeliveryStatusType = CloudServicesObjectMapper.MapContentDeliveryStatusType(requestSpecifier.ContentDeliveryStatusType),
                    Request = request
                    };

                CloudServicesCryptography cloudServicesCryptography = _container.Resolve<CloudServicesCryptography>();
                DeliveryStatusResponse response = await cloudServicesCryptography.ProcessDeliveryStatus(contentDeliveryStatusRequest);
                // Replaces the locally built response, so from here on the payload comes from the
                // cloud reply.
                dordanorResponse = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, response.Response);

                // An unsuccessful reply does not throw; it only marks the call for the local save
                // below.
                if (!dordanorResponse.Status.IsSuccessful)
                    {
                    fail = true;
                    }
                }
            catch (Exception ex)
                {
                // Any exception, including cancellation from ThrowIfCancellationRequested, is
                // logged and treated as a failure instead of being rethrown.
                _logger.LogException(_infoId, ex);
                fail = true;
                }
            if (fail)
                {
                _logger.LogInfo(_infoId, DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToUpdateContentStatus));
                DordanorContentRepo repo = new DordanorContentRepo();
                // The save runs on a thread-pool task and is awaited before the method continues.
                await Task.Run(() => repo.SaveRegistrationInformation(dordanorResponse.Payload.InstallBase));
                }
            // The status is overwritten with a success message even when fail is true.
            dordanorResponse.Status = DordanorResponseMessages.SuccessfulMessageData();
            if (dordanorResponse.Header == null)
                dordanorResponse.Header = header;
            dordanorResponse.Header.IsComplete = true;
            return dordanorResponse;
            }
        }
    }
