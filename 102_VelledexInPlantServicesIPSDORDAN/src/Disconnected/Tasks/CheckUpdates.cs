/*
 * Answers a check-updates request by comparing the contents the caller already holds for a serial
 * number against everything the local content repository stores for it. ProcessTask resolves the
 * serial number to its parent, validates it and fetches all repository contents. It returns only
 * the items the caller lacks or whose version is higher than the caller's copy. When the caller
 * sends no contents, the full repository list is returned. Exceptions become a failed status, and
 * success and failure responses are both marked complete.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using CmsPackageBase = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    /// <summary>
    /// Represents request to check for new updates
    /// </summary>
    public class CheckUpdates : ICheckUpdates
    {
        private IDordanorLogger _logger;
        /// <summary>
        /// Log id of the request being processed; it is overwritten at the start of each
        /// ProcessTask call and tags its log entries.
        /// </summary>
        private string _infoId = string.Empty;

        /// <summary>
        /// Creates a new instance of type <see cref="CheckUpdates"/>.
        /// </summary>
        /// <param name="logger">The logger used by this object.</param>
        public CheckUpdates(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Creates a new instance of type <see cref="CheckUpdates"/>.
        /// </summary>
        /// <param name="container">Unity container</param>
        public CheckUpdates(IUnityContainer container)
        {
            // Resolves the logger from the container, so an IDordanorLogger registration must
            // exist before this constructor runs.
            _logger = container.Resolve<IDordanorLogger>();
        }

        /// <summary>
        /// Process and respond to CheckUpdates request
        /// </summary>
        /// <param name="requestSpecifier">Request data</param>
        /// <param name="userContext">User context <see cref="DordanorUserContext"/></param>
        /// <param name="cancellationToken">Used to signal cancellation of task</param>
        /// <param name="progress">Used by task to report progress of task operation</param>
        /// <returns><see cref="DordanorResponse"/></returns>
        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;
            var response = new DordanorResponse()
            {
                Header = new DordanorResponseHeader
                {
                    ResponseId = Guid.NewGuid(),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false,
                }
            };

            try
            {
                #region Get contents information
                // The parent serial number is written back into the request, so validation, the
                // lookup and the response all use the resolved value.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = LocalRepository.Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                LocalRepository.Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);
                var serialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;

                response.Payload = new DordanorCheckUpdatesResponsePayload
                {
                    InstallBase = new RegistrationInformation
                    {
                        PlatformInformation = new PlatformInformation
                        {
                            SerialNumber = serialNumber,
                        },
                    },
                };

                // Captures the contents the caller already knows about; this list is the baseline
                // for the comparison below.
                var contents = requestSpecifier.Payload.InstallBase.Contents;
                #endregion

                _logger.LogInfo(_infoId, $"Getting contents for {serialNumber}");
                // Fetches every content item stored for the serial number, forwarding cancellation
                // and progress.
                var installbaseContents = await new IpsContentRepo().GetAll(serialNumber, cancellationToken, progress);
                // The full list is stored first because the comparison loop walks it; it is
                // replaced by the filtered list afterwards.
                response.Payload.InstallBase.Contents = installbaseContents.ToList();
                var updatesAvailable = new List<CmsPackageBase.Content.Content>();

                #region Check for new or changed contents
                // A null or empty caller list means nothing is known yet, so every repository item
                // counts as an update.
                if (contents != null && contents.Any())
                {
                    // Only repository items are visited, so items that exist solely in the
                    // caller's list never appear in the result.
                    foreach (var updatedContent in response.Payload.InstallBase.Contents)
                    {
                        // SingleOrDefault throws if the caller's list holds two items with the
                        // same Id, and the catch turns that into a failed status.
                        var oldContent = contents.SingleOrDefault(x => x.Id == updatedContent.Id);
                        // check if content is new
                        if (oldContent == null)
                        {
                            updatesAvailable.Add(updatedContent);
                        }
                        // check for changes     
                        else if (LocalRepository.DataMapper.GetVersion(updatedContent.Version).CompareTo(LocalRepository.DataMapper.GetVersion(oldContent.Version)) > 0)
                        {
                            // Added only when the repository version compares strictly greater
                            // after both strings pass through DataMapper.GetVersion. For example,
                            // if the caller holds A at the same version and the repository holds A
                            // and B, only B is returned.
                            updatesAvailable.Add(updatedContent);
                        }

                    }
                }
                else
                {
                    updatesAvailable.AddRange(installbaseContents);
                }
                #endregion
                // Replaces the full repository list with only the detected updates.
                response.Payload.InstallBase.Contents = updatesAvailable.ToList();
                // Success is recorded only after the comparison completes without an exception.
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception e)
            {
                // Failures are reported through the response status and also logged at info level
                // under the request's log id.
                response.Status = DordanorResponseMessages.FailedMessageData(e);
                _logger.LogInfo(_infoId, e.Message);
            }

            // Set after the try/catch, so both success and failure responses are marked complete.
            response.Header.IsComplete = true;
            return response;
        }
    }
}
