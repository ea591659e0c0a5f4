/*
 * Fetches default components from the cloud service. The request specifier is mapped to a cloud
 * request with its serial number blanked, sent through a CloudServicesCryptography resolved from
 * the container, and the reply is mapped back into a DordanorResponse. Exceptions become a failed
 * status, and a header is guaranteed and marked complete before returning.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
    using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
    using Velledex.InPlant.Services.IPS.DORDANOR.Messages;

    using VelledexCloudServices = Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
    
    using Unity;

    public class GetDefaultComponents : IGetDefaultComponents
    {
        IDordanorLogger _logger;
        /// <summary>
        /// Supplies the CloudServicesCryptography instance on every call.
        /// </summary>
        IUnityContainer _container;
        private string _infoId = string.Empty;

        public GetDefaultComponents(IDordanorLogger  logger)
        {
            _container = new UnityContainer();
            _logger = logger;
        }

        /// <summary>
        /// This constructor stores the container it is given; an instance built with just a logger
        /// uses a new container of its own to build the cryptography service.
        /// </summary>
        public GetDefaultComponents(IUnityContainer container)
        {
            _container = container;
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorGetDefaultComponentsRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;

            // This header starts with an empty ResponseId; it stays in the result only if
            // MapResponse is never reached or returns no header.
            DordanorResponseHeader header = new DordanorResponseHeader()
            {
                ResponseId = System.Guid.Empty,
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };
            DordanorResponse result = new DordanorResponse()
            {
                Header = header
            };
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The request type is written onto the caller's specifier before mapping, and the
                // later response and status mapping calls read it from this header.
                requestSpecifier.Header.RequestType = DordanorRequestType.GetDefaultComponents;
                VelledexCloudServices.Request request = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
                // The serial number is blanked only when both the payload and its
                // SystemInformation exist.
                if (request.RequestPayLoad != null && request.RequestPayLoad.SystemInformation != null)
                    request.RequestPayLoad.SystemInformation.SerialNumber = string.Empty;
                CloudServicesCryptography cryptography = _container.Resolve<CloudServicesCryptography>();
                VelledexCloudServices.Response response = await cryptography.ProcessRequest(request);
                // MapResponse replaces the whole result, including the header built above.
                result = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, response);
                // A failed mapped status is replaced by the type-specific failure message for this
                // request type.
                if (!result.Status.IsSuccessful)
                    result.Status = CloudServicesObjectMapper.MapFailedResponseMessageString(requestSpecifier.Header.RequestType, result.Status);

            }
            catch (Exception ex)
            {
                // An exception before MapResponse leaves the original header in place; an
                // exception after it keeps the mapped response and replaces only its status.
                result.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(_infoId, ex);
            }

            // Restores the original header if mapping returned none, so IsComplete can always be
            // set.
            if (result.Header == null)
                result.Header = header;
            result.Header.IsComplete = true;
            return result;
        }
    }
}
