/*
 * Copies each content listed in a get-content request from the local DORDANOR repository into the
 * IPS repository and returns the resulting contents under the same platform and system. Before
 * copying, the request's platform serial number is replaced with its resolved parent serial number
 * and validated together with feature packages, so the repository and the returned platform
 * information both use the parent serial. Copies run one after another, and the first error stops
 * the whole request with a failed status and no payload.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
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

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    public class GetContents : IGetContents
    {
        private const string _infoId = "GetContents";
        private IDordanorLogger _logger;

        #region " Constructors "

        public GetContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public GetContents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        #endregion
        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            DordanorResponse response = new DordanorResponse();
            response.Header = new DordanorResponseHeader()
            {
                ResponseId = Guid.NewGuid(),
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };

            try
            {

                // The serial number is rewritten in the caller's request object itself, so the
                // caller sees the parent serial after this call. If validation throws, control
                // goes to the catch below.
                if (requestSpecifier.Payload.InstallBase != null && requestSpecifier.Payload.InstallBase.PlatformInformation != null)
                {
                    var serialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(serialNumber);

                    Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, validateFeaturePackages: true);
                }

                // When InstallBase or PlatformInformation is null, the check above is skipped and
                // the dereference here or at the repo throws, ending in the catch with a failed
                // status.
                var contents = requestSpecifier.Payload.InstallBase.Contents;
                List<Content> resultContent = new List<Content>();

                var repo = new DordanorContentRepo()
                {
                    PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber
                };

                _logger.LogInfo(_infoId, $"Getting {contents.Count} contents from Local DORDANOR repository");

                foreach (Content content in contents)
                {
                    // Each move is awaited before the next starts, which keeps the results in
                    // input order. The flag is true only for cross-package root files.
                    resultContent.Add(await repo.MoveContentsToIPSRepo(content, content.ContentTypeDetail.ContentType == ContentType.CrossPackageContentRootFile));
                }

                // Unlike ExportContents, no registration files are set on this payload.
                response.Payload = new DordanorGetContentResponsePayload()
                {
                    InstallBase = new Velledex.InPlant.InformationModel.Platform.RegistrationInformation
                    {
                        Contents = resultContent,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId
                    }
                };

                response.Status = DordanorResponseMessages.SuccessfulMessageData();


            }
            catch (Exception ex)
            {
                // Any exception, including one from a single content's move, discards the contents
                // already moved from the response.
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogInfo(_infoId, ex.Message);
            }

            response.Header.IsComplete = true;
            return response;
        }
    }
}
