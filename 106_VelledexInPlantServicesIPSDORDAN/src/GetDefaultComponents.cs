/*
 * Handles a default-components request by normalizing and checking the request's serial number,
 * then filling the request's install base with every picklist content from the local content
 * repository. That same install base is returned in the response payload. Any exception along the
 * way becomes a failed status instead of propagating. The header is marked complete on both the
 * success and the failure path.
 */
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Unity;
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    public class GetDefaultComponents : IGetDefaultComponents
    {
        private const String _infoId = "GetDefaultComponents";

        private IDordanorLogger _logger;

        public GetDefaultComponents(IDordanorLogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Resolves the logger from the Unity container instead of receiving it directly.
        /// </summary>
        public GetDefaultComponents(IUnityContainer container)
        {
            this._logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorGetDefaultComponentsRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken,
            IProgress<DordanorRequestProgress> progress)
        {
            var responseSpecifier = new DordanorResponse();
            responseSpecifier.Header = new DordanorResponseHeader
            {
                ResponseId = Guid.NewGuid(),
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };

            try
            {
                // The request object is changed in place, so the caller's specifier now holds the
                // parent serial number.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);

                Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);

                // If the repository returns null, the install base keeps whatever Contents the
                // request already carried.
                var contents = await new DordanorContentRepo().GetAllPicklist();
                if (contents != null)
                    requestSpecifier.Payload.InstallBase.Contents = contents.ToList();
                
                responseSpecifier.Payload = new DordanorCheckUpdatesResponsePayload
                {
                    InstallBase = requestSpecifier.Payload.InstallBase
                };

                responseSpecifier.Status = DordanorResponseMessages.SuccessfulMessageData();

            }
            catch (Exception ex)
            {
                responseSpecifier.Status = DordanorResponseMessages.FailedMessageData(ex);
            }

            responseSpecifier.Header.IsComplete = true;
            return await Task.FromResult(responseSpecifier);
        }
    }
}
