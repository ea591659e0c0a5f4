/*
 * Fetches the requested content items for a platform from a local repository and returns them in a
 * response. The serial number is resolved to its parent and validated, then the repository is
 * chosen by comparing that serial with the last folder name of the first content's location. Each
 * non-attachment item is moved into the IPS repository, with HTML items flagged, while attachments
 * are passed through unchanged, keeping request order. Failures are caught, turned into a failed
 * status and logged as info with only the exception message, so the caller always receives a
 * completed response.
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

namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    public class GetContents : IGetContents
    {
        #region Private Member Variables

        private IDordanorLogger _logger;
        /// <summary>
        /// Replaced at the start of each call and used as the log id for that call's messages.
        /// </summary>
        private string _infoId = string.Empty;
        #endregion

        public GetContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public GetContents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {

            _infoId = requestSpecifier.Header.LogId;
            DordanorResponse response = new DordanorResponse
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
                // Written back into the request, so the returned PlatformInformation carries the
                // parent serial.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);
                var requestedContent = requestSpecifier.Payload.InstallBase.Contents;
                var toRetrieveContent = new List<Content>();

                var repo = new DordanorContentRepo();
                // Uses Contents[0] only; an empty contents list throws here and ends as a failed
                // status via the catch block.
                if (requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber != Helper.GetLastFolderNameFromPath(requestSpecifier.Payload.InstallBase.Contents[0].Location))
                {
                    // Strips the text returned by GetFileNameFromPath from the location;
                    // string.Replace removes every occurrence of it, and the rest is used as the
                    // repository folder.
                    var DORDANORFolderPath = requestSpecifier.Payload.InstallBase.Contents[0].Location.Replace(Helper.GetFileNameFromPath(requestSpecifier.Payload.InstallBase.Contents[0].Location), string.Empty);
                    repo = new DordanorContentRepo(DORDANORFolderPath);
                }
                else
                {
                    // When the folder name matches the serial, the default repository is kept and
                    // only told which platform to use.
                    repo.PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                }
                _logger.LogInfo(_infoId, string.Format("Getting {0} contents from Local DORDANOR repository", requestedContent.Count));
                foreach (var content in requestedContent)
                {
                    // The second argument is true only for HTML content; the returned item
                    // replaces the requested one in the result.
                    if (content.ContentTypeDetail.ContentType != ContentType.Attachment)
                        toRetrieveContent.Add(await repo.MoveContentsToIPSRepo(content, content.ContentTypeDetail.ContentType == ContentType.Html));
                    else
                        toRetrieveContent.Add(content);
                }

                var payload = new DordanorGetContentResponsePayload
                {
                    InstallBase = new InformationModel.Platform.RegistrationInformation
                    {
                        Contents = toRetrieveContent,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId
                    }
                };

                response.Payload = payload;
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception ex)
            {
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogInfo(_infoId, ex.Message);
            }

            // Set on both the success and failure paths.
            response.Header.IsComplete = true;
            return response;
        }
    }
}
