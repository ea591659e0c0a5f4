using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System.Collections.Generic;
using Velledex.InPlant.InformationModel.Platform;
using System.IO;
using System.Linq;
using Velledex.InPlant.Common.Helpers;
using Dordanor.License.Business;
using Dordanor.License.Entities;

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    /// <summary>
    /// Used to handle Activate platform  request 
    /// </summary>
    public class ActivatePlatform : IActivatePlatform
    {
        /// <summary>
        /// The logger instance used to log information messages
        /// </summary>
        private IDordanorLogger _logger;

        /// <summary>
        /// The const which hold the key for log information 
        /// </summary>
        private const string _infoId = "ActivatePlatform";

        /// <summary>
        /// Initialize a new instance of <see cref="ActivatePlatform "/>
        /// </summary>
        /// <param name="logger">The instance used to log information messages</param>
        public ActivatePlatform(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        ///  Provides a new instance of <see cref="IActivatePlatform"/> with a Unity Container
        /// </summary>
        /// <param name="container"></param>
        public ActivatePlatform(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }
        #region public members

        /// <summary>
        /// Process a specific request for the given request specifier and user context.
        /// </summary>
        /// <param name="requestSpecifier">Specifier for the request that is to be processed.</param>
        /// <param name="userContext">User context for the authenticated user that made the request to process.</param>
        /// <param name="cancellationToken">Signal to cancel this operation before it is completed.</param>
        /// <param name="progress">status to present to the client</param>
        /// <returns>Returns a specifier for the response from the request that was processed</returns>
        public async Task<DordanorResponse> ProcessTask(DordanorActivatePlatformRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            DordanorResponse response;
            response = new DordanorResponse();
            // The header is built before the try block, so a null request header faults here and
            // the finally block is never reached.
            response.Header = new DordanorResponseHeader { ResponseId = Guid.NewGuid(), RequestId = requestSpecifier.Header.RequestId, IsComplete = false }; ;
            try
            {
                if (requestSpecifier.Header == null)
                {
                    throw new Exception(DordanorResponseMessages.NullOrEmptyRequestHeader.Code);
                }
                requestSpecifier.Header.RequestType = DordanorRequestType.Activate;
                // Replaces the earlier header, so the response identifier changes and a time stamp
                // is added once the request header is known.
                response.Header = new DordanorResponseHeader { RequestId = requestSpecifier.Header.RequestId, ResponseId = Guid.NewGuid(), TimeStamp = DateTime.Now };

                // The serial number is checked before any key or file is created, so an invalid
                // platform leaves nothing on disk.
                Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);
                _logger.LogInfo(_infoId, "Creating Activation Package");
                // The key is valid from a fixed start date for 9999 days, roughly 27 years, so it
                // does not expire in practice.
                var startDate = new System.DateTime(2001, 1, 1);
                var activationKeyParts = new LicenseParts
                {
                    SerialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber,
                    StartDate = startDate,
                    DurationDays = long.Parse("9999"),
                    AppId = Helper.ActivationDefaultAppId
                };
                var activationKey = LicenseKey.GenerateKey(activationKeyParts);
                if (string.IsNullOrEmpty(activationKey))
                {
                    throw new Exception(DordanorResponseMessages.NullOrEmptyRequestActivationKey.Code);
                }
                // The file is written under the same serial number that went into the key.
                var activationContent = await CreateActivationKeyContentPackage(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber, activationKey);
                // Replaces any contents the request already carried with the single activation
                // package.
                requestSpecifier.Payload.InstallBase.Contents = new List<Content> { activationContent };
                // The install base is returned with its registration flag cleared.
                requestSpecifier.Payload.InstallBase.RegistrationFlag = false;
                response.Payload = new DordanorActivatePlatformResponsePayload() { InstallBase = requestSpecifier.Payload.InstallBase };
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception exception)
            {
                // Every failure, including a bad serial number or an empty key, becomes a failed
                // status on the response instead of an exception to the caller.
                response.Status = DordanorResponseMessages.FailedMessageData(exception);
                _logger.LogInfo(_infoId, exception.Message);
            }
            finally
            {
                // Runs on success and failure alike, so callers always see a completed header,
                // including when the response carries a failure status.
                response.Header.IsComplete = true;
            }
            return response;
        }

        /// <summary>
        /// Create Activation KeyPackage 
        /// </summary>
        /// <param name="platformId"> platform identifier </param>
        /// <param name="activationKey"> activation key to store </param>
        /// <returns> Created Content </returns>
        private async Task<Content> CreateActivationKeyContentPackage(string platformId, string activationKey)
        {
            try
            {
                var activationKeyFileName = Helper.GetActivationContentName(platformId);
                var activationRepo = new ActivationRepo() { PlatformId = platformId, ActivationKeyFileName = activationKeyFileName };
                // A null platform identifier falls back to an empty folder name, so the file goes
                // directly under the repository root.
                var fileName = Path.Combine(activationRepo.ConnectionString, platformId ?? string.Empty, activationKeyFileName);
                Helper.CreateTextFile(fileName, activationKey, true);
                Content keyContent;
                keyContent = new Content();
                keyContent.FileName = activationKeyFileName;
                keyContent.Description = activationKeyFileName;
                keyContent.Id = Path.GetFileNameWithoutExtension(activationKeyFileName);
                keyContent.ContentTypeDetail = new ContentTypeDetail(ContentType.ActivationData);
                keyContent.Location = fileName;
                // Every activation package gets version 1.0.
                keyContent.Version = _defaultVersion.ToString();
                var result = await activationRepo.CreateActivationKeyPackage(keyContent, platformId);
                // Location first points at the key file so the package can be built from it, then
                // is moved to the name the repository returns for the package.
                keyContent.Location = Path.Combine(activationRepo.ConnectionString, platformId ?? string.Empty, result);
                return keyContent;
            }
            catch (Exception exception)
            {
                // Rethrowing this way resets the stack trace, so the caller's log shows this
                // method as the origin.
                throw exception;
            }
        }
        #endregion

        #region private members
        /// <summary>
        /// The default version
        /// </summary>
        private readonly Version _defaultVersion = new Version("1.0");

        #endregion
    }
}
