/*
 * Returns the stored content records for a platform. The request's serial number is resolved to
 * its parent serial, and if the result is non-empty, an IpsContentRepo built without a source
 * location loads all contents for it into the request's InstallBase, which the response payload
 * then echoes back. An empty serial skips the lookup but still reports success. Exceptions become
 * a failed status plus a log entry, and the response is marked complete before it returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using System.Linq;


namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    public class CheckPlatformEntitlement : ICheckUpdates
    {
        private IDordanorLogger _logger;
        private string _infoId = string.Empty;

        public CheckPlatformEntitlement(IDordanorLogger logger)
        {
                _logger = logger;
        }

        public CheckPlatformEntitlement(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;

            // Because the payload starts out empty, failed and empty-serial responses carry a
            // non-null payload that has no InstallBase.
            DordanorResponse response = new DordanorResponse
            {
                Header = new DordanorResponseHeader
                {
                    ResponseId = Guid.NewGuid(),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false
                },
                Payload = new DordanorCheckUpdatesResponsePayload()
            };

            try
            {
                // just always get the parent sn
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);

                var platformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;

                // A null or empty serial leaves the empty payload in place and falls through to
                // the success status.
                if (!string.IsNullOrEmpty(platformId))
                {
                    var ipsContentRepo = new IpsContentRepo()
                    {
                        PlatformId = platformId
                    };

                    _logger.LogInfo(_infoId, string.Format("Getting contents for {0}", platformId));

                    var contents = await ipsContentRepo.GetAll(platformId, cancellationToken, progress);

                    // ToList enumerates the returned queryable inside the try, so errors raised
                    // during enumeration also end in a failed status.
                    requestSpecifier.Payload.InstallBase.Contents = contents.ToList();

                    response.Payload = new DordanorCheckUpdatesResponsePayload
                    {
                        InstallBase = requestSpecifier.Payload.InstallBase
                    };
                }

                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception ex)
            {
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogInfo(_infoId, ex.Message);
            }

            // Set after the try/catch, so successful, skipped and failed requests all return with
            // IsComplete true.
            response.Header.IsComplete = true;
            return response;
        }
    }
}
