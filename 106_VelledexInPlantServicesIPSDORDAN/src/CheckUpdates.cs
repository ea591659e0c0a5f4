/*
 * Answers a check-updates request by validating the platform information and loading the contents
 * for its serial number from DordanorContentRepo. The contents are stored on the request's
 * InstallBase, and the response payload returns that same InstallBase. Once the header is built,
 * every failure inside the try is reported through the response status instead of escaping as an
 * exception. The header is marked complete before the method returns.
 */
#region Imports
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Unity;
#endregion

//==============================================================================================================================
namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
    {
    /// <summary>
    /// Check-updates task that loads installed contents from the DORDANOR content repository after
    /// validating the serial number.
    /// </summary>
    public class CheckUpdates : ICheckUpdates
        {
        #region Members
        /// <summary>
        /// Source identifier passed to the logger for both the lookup message and failures.
        /// </summary>
        private const string _infoId = "CheckUpdates";    
        private IDordanorLogger _logger;
        #endregion
        //==============================================================================================================================
        #region Construction/Termination
        public CheckUpdates (IDordanorLogger logger)
            {
            _logger = logger;
            }

        /// <summary>
        /// Resolves IDordanorLogger from the Unity container, which must have it registered for
        /// construction to succeed.
        /// </summary>
        public CheckUpdates (IUnityContainer container)
            {
            _logger = container.Resolve<IDordanorLogger> ();
            }
        #endregion
        //==============================================================================================================================
        #region Public
        #region IDordanorTask implementation
        public async Task<DordanorResponse> ProcessTask (DordanorCheckUpdatesRequestSpecifier requestSpecifier, 
                                                    DordanorUserContext userContext, CancellationToken cancellationToken,
                                                    IProgress<DordanorRequestProgress> progress)
            {
            // No payload is created here, unlike CheckPlatformEntitlement, so a response that
            // fails before the assignment below has a null Payload.
            DordanorResponse response = new DordanorResponse ()
                {
                Header = new DordanorResponseHeader ()
                    {
                    ResponseId = Guid.NewGuid (),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false,
                    },
                };

            try
                {
                // Runs before anything is fetched; if it throws, the catch reports the failure and
                // the repository is never queried. How the true argument affects validation is
                // decided inside Helper.
                Helper.ValidateSerialNumber (requestSpecifier.Payload.InstallBase.PlatformInformation, true);
                var serialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;

                _logger.LogInfo (_infoId, string.Format ("Getting contents for {0}", serialNumber));
                
                // Uses DordanorContentRepo, unlike the other mock tasks, which read from
                // IpsContentRepo.
                var dordanorContentMgr = new DordanorContentRepo ();
                // The token and progress reporter go straight to the repository; if it throws on
                // cancellation, that exception ends in the catch as a failed response.
                var contents = await dordanorContentMgr.GetAll (serialNumber, cancellationToken, progress);

                // Mutates the caller's request; the response below then points to this same
                // InstallBase object.
                requestSpecifier.Payload.InstallBase.Contents = contents.ToList ();
                response.Payload = new DordanorCheckUpdatesResponsePayload
                    {
                    InstallBase = requestSpecifier.Payload.InstallBase,
                    };
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
                }
            catch (Exception ex)
                {
                // The exception is handed to FailedMessageData for the status, while only its
                // message is logged at info level.
                response.Status = DordanorResponseMessages.FailedMessageData (ex);
                _logger.LogInfo (_infoId, ex.Message);
                }

            // Set on both the success and failure paths so the caller always receives a finished
            // response.
            response.Header.IsComplete = true;
            return response;
            }
        #endregion
        #endregion
        }
    }
