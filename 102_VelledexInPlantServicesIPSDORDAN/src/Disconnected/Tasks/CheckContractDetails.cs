/*
 * Answers a contract-details request by looking up the stored contents for the request's serial
 * number that match the *SUST* or *SUPR* patterns, and returning them in a response. ProcessTask
 * builds a response header tied to the request, resolves the serial number to its parent and
 * validates it, queries IpsContentRepo, then narrows the result by content type and Id. Errors
 * raised during the lookup are caught and written to the response status instead of being
 * rethrown. The response is marked complete on both the success and failure paths. The request's
 * log id is kept in a field and tags every log line of the call.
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
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;


namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    /// <summary>
    /// Represents request to check contract details
    /// </summary>
    public class CheckContractDetails : ICheckUpdates
    {
        /// <summary>
        /// Logger either supplied directly or resolved from the Unity container; every log call in
        /// ProcessTask goes through it.
        /// </summary>
        private IDordanorLogger _logger;
        /// <summary>
        /// Log id of the request being processed; it is overwritten at the start of each
        /// ProcessTask call.
        /// </summary>
        private string _infoId = string.Empty;

        /// <summary>
        /// Creates a new instance of type <see cref="CheckContractDetails"/>.
        /// </summary>
        /// <param name="logger">The logger used by this object.</param>
        public CheckContractDetails(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Creates a new instance of type <see cref="CheckContractDetails"/>.
        /// </summary>
        /// <param name="container">Unity container</param>
        public CheckContractDetails(IUnityContainer container)
        {
            // Resolves the logger from the container, so an IDordanorLogger registration must
            // exist before this constructor runs.
            _logger = container.Resolve<IDordanorLogger>();
        }

        /// <summary>
        /// Process and respond to CheckContractDetails request
        /// </summary>
        /// <param name="requestSpecifier">Request data</param>
        /// <param name="userContext">User context <see cref="DordanorUserContext"/></param>
        /// <param name="cancellationToken">Used to signal cancellation of task</param>
        /// <param name="progress">Used by task to report progress of task operation</param>
        /// <returns><see cref="DordanorResponse"/></returns>
        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;
            // A fresh ResponseId is generated per call, while RequestId is copied so the caller
            // can match the response to its request; IsComplete stays false until processing ends.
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
                // With no install base in the request, the lookup is skipped and the response goes
                // back without a payload.
                if (requestSpecifier.Payload.InstallBase != null)
                {
                    // The serial number is replaced in the request itself by its parent, so
                    // validation, logging and the lookup all use the resolved value.
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = LocalRepository.Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                    // If validation throws, the catch below turns it into a failed status and no
                    // repository call is made.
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
                    _logger.LogInfo(_infoId, $"Getting service contract for {serialNumber}");
                    // Both wildcard patterns go to the repository, and cancellation and progress
                    // are forwarded so a long lookup can be stopped or reported.
                    var contents = await new IpsContentRepo().GetContents(serialNumber, new System.Collections.Generic.List<string>() { "*SUST*", "*SUPR*" }, cancellationToken, progress);
                    response.Payload.InstallBase.Contents = contents.ToList();
                    if (contents != null)
                    {
                        // Filters the repository result again, keeping only items whose content
                        // type, cast to int, equals 7 and whose Id contains SUST or SUPR; this
                        // replaces the unfiltered list set just above.
                        response.Payload.InstallBase.Contents = contents.Where(c => (int)c.ContentTypeDetail.ContentType == 7 && (c.Id.Contains("SUST") || c.Id.Contains("SUPR"))).ToList();
                    }
                }
                #endregion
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
