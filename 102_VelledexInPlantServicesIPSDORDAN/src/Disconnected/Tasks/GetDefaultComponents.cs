/*
 * Returns the default component list for a platform by validating its serial number, resolving it
 * to the parent serial and loading every picklist entry from the local content repository. The
 * loaded entries replace the request's install-base contents, and that same install-base object is
 * sent back in the response payload. Errors become a failed status and are logged as exceptions,
 * so a completed response is always returned.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    public class GetDefaultComponents : IGetDefaultComponents
    {
        #region Private Member Variables

        private IDordanorLogger _logger;
        private string _infoId = string.Empty;
        #endregion

        public GetDefaultComponents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public GetDefaultComponents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorGetDefaultComponentsRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {

            _infoId = requestSpecifier.Header.LogId;
            var response = new DordanorResponse
            {
                Header = new DordanorResponseHeader
                {
                    ResponseId = Guid.NewGuid(),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false
                }
            };

            try
            {
                // Validation runs on the serial as given, before it is resolved to the parent;
                // GetContents does these two steps in the opposite order.
                Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                var repo = new DordanorContentRepo();
                var defaultComponents = await repo.GetAllPicklist();
                // If the repository returns null, the contents sent in the request are left in
                // place and returned unchanged.
                if (defaultComponents != null)
                    requestSpecifier.Payload.InstallBase.Contents = defaultComponents.ToList();

                // The response uses the check-updates payload type and carries the request's own
                // install-base object, including the replaced serial and contents.
                var payload = new DordanorCheckUpdatesResponsePayload
                {
                    InstallBase = requestSpecifier.Payload.InstallBase,
                };
                response.Payload = payload;
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception ex)
            {
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(_infoId, ex);
            }
            // Set whether or not an exception occurred.
            response.Header.IsComplete = true;
            return response;
        }
    }
}
