/*
 * Handles an activate-platform request offline. It resolves and checks the platform serial number,
 * takes the activation key from the first content entry's description, and writes that key to a
 * text file. If the repository accepts the key, it packages it and returns that package as the
 * only content of the install base. ProcessTask drives the flow and reports progress at 75 and
 * 100, while CreateActivationKeyContentPackage returns null on a rejected key or any exception,
 * which ProcessTask turns into an invalid-activation-key failure status. The _infoId field holds
 * the request's log id so that both methods log under it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    public class ActivatePlatform : IActivatePlatform
    {
        private IDordanorLogger _logger;
        /// <summary>
        /// Set from the request header at the start of each ProcessTask call and used as the log id
        /// by both methods.
        /// </summary>
        private string _infoId = String.Empty;
        /// <summary>
        /// Every content package built here gets version 1.0 as its Version string.
        /// </summary>
        private readonly Version _defaultVersion = new Version("1.0");

        public ActivatePlatform(IDordanorLogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Takes the logger from the Unity container instead of receiving it directly.
        /// </summary>
        public ActivatePlatform(IUnityContainer container)
        {
            this._logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorActivatePlatformRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            var response = new DordanorResponse();
            this._infoId = requestSpecifier.Header.LogId;
            // A first header is built so the response carries the request id even if an exception
            // occurs before the header is rebuilt below with a time stamp.
            response.Header = new DordanorResponseHeader { ResponseId = Guid.NewGuid(), RequestId = requestSpecifier.Header.RequestId, IsComplete = false };
            try
            {
                if (requestSpecifier.Header == null)
                    throw new Exception(DordanorResponseMessages.NullOrEmptyRequestHeader.Code);
                requestSpecifier.Header.RequestType = DordanorRequestType.ActivatePlatform;
                response.Header = new DordanorResponseHeader { RequestId = requestSpecifier.Header.RequestId, ResponseId = Guid.NewGuid(), TimeStamp = DateTime.UtcNow };
                // The serial number is replaced by its parent serial number before validation, so
                // the key file and package are named and stored under the resolved value.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);
                //Assumption - 1. there is only one activation key per request
                var activationKey = requestSpecifier.Payload.InstallBase.Contents[0].Description.Trim();
                // Trimming first means a key made only of whitespace is rejected here as empty.
                if (String.IsNullOrEmpty(activationKey))
                {
                    throw new Exception(DordanorResponseMessages.ParseCode(DordanorResponseMessages.InvalidActivationKey));
                }
                progress.Report(new DordanorRequestProgress(Convert.ToString(requestSpecifier.Header.RequestId), 75, DordanorRequestState.Processing));
                this._logger.LogInfo(this._infoId, "Creating Activation Package");

                var activationPackage = await this.CreateActivationKeyContentPackage(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber, activationKey);
                if (activationPackage != null)
                {
                    // The request's install base is reused for the response, with its contents
                    // replaced by the single package, or set to null when no package was produced.
                    requestSpecifier.Payload.InstallBase.Contents = new List<Content> { activationPackage };
                }
                else
                {
                    requestSpecifier.Payload.InstallBase.Contents = null;
                }
                response.Payload = new DordanorActivatePlatformResponsePayload { InstallBase = requestSpecifier.Payload.InstallBase };
                if (activationPackage != null)
                    response.Status = DordanorResponseMessages.SuccessfulMessageData();
                else
                    response.Status = DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.ParseCode(DordanorResponseMessages.InvalidActivationKey));
            }
            catch (Exception ex)
            {
                // Any exception, including a missing header or an empty key, ends up here: its
                // message is logged and wrapped into a failed status.
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                this._logger.LogInfo(this._infoId, ex.Message);
            }
            // Completion is reported and IsComplete is set whether or not processing failed.
            progress.Report(new DordanorRequestProgress(Convert.ToString(requestSpecifier.Header.RequestId), 100, DordanorRequestState.Complete));
            response.Header.IsComplete = true;
            return response;
        }
        private async Task<Content> CreateActivationKeyContentPackage(string platformId, string activationKey)
        {
            var activationFileName = Helper.GetActivationContentName(platformId);
            var activationRepo = new ActivationRepo { PlatformId = platformId, ActivationKeyFileName = activationFileName };
            // The path is the repository's connection string, then a folder named after the
            // platform (an empty segment when null), then the activation file name.
            var path = System.IO.Path.Combine(activationRepo.ConnectionString, platformId ?? string.Empty, activationFileName);
            Content content = null;
            try
            {
                // The key is written to disk first, and the content record built next points its
                // Location at this text file.
                Helper.CreateTextFile(path, activationKey, true);
                content = new Content
                {
                    FileName = activationFileName,
                    Description = activationFileName,
                    Id = System.IO.Path.GetFileNameWithoutExtension(activationFileName),
                    ContentTypeDetail = new ContentTypeDetail(ContentType.Activation),
                    Location = path,
                    Version = this._defaultVersion.ToString()
                };
                if (activationRepo.IsValidKey(content, activationKey, platformId))
                {
                    // For a valid key the repository builds a package file, and Location is
                    // switched from the text file to that package in the same platform folder.
                    var activationCabFileName = await activationRepo.CreateActivationKeyPackage(content, platformId);
                    content.Location = System.IO.Path.Combine(activationRepo.ConnectionString, platformId ?? string.Empty, activationCabFileName);
                }
                else
                {
                    content = null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into a null result rather than rethrown, so
                // ProcessTask reports an invalid key instead of the exception message.
                this._logger.LogInfo(this._infoId, ex.Message);
                content = null;
            }
            return content;
        }
    }
}
