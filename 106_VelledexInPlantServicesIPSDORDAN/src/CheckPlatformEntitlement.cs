/*
 * Answers a check-updates request by loading the contents for the platform's serial number from a
 * default-constructed IpsContentRepo. ProcessTask creates an incomplete response with an empty
 * payload and fetches and attaches contents only when a serial number is present. It then marks
 * the response complete on success or failure. The contents are stored on the request's
 * InstallBase, which the response payload then references.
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
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
#endregion

//==============================================================================================================================
namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
    {
    public class CheckPlatformEntitlement : ICheckUpdates
        {
        #region Members
        /// <summary>
        /// Source identifier passed with each log entry this task writes.
        /// </summary>
        private const string _infoId = "CheckPlatformEntitlement";    
        private IDordanorLogger _logger;
        #endregion
        //==============================================================================================================================
        #region Construction/Termination
        public CheckPlatformEntitlement (IDordanorLogger logger)
            {
            _logger = logger;
            }

        /// <summary>
        /// Resolves IDordanorLogger from the Unity container, so it must be registered there for
        /// construction to succeed.
        /// </summary>
        public CheckPlatformEntitlement (IUnityContainer container)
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
            // Payload starts as a fresh response payload with no InstallBase assigned, so a
            // request without a serial number still returns a payload object.
            DordanorResponse response = new DordanorResponse ()
                {
                Header = new DordanorResponseHeader ()
                    {
                    ResponseId = Guid.NewGuid (),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false,
                    },
                Payload = new DordanorCheckUpdatesResponsePayload()
                };
            try
                {
                var serialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                // A null or empty serial number skips the lookup and still reports success; for
                // example, SerialNumber "" yields a successful response carrying the empty payload
                // from above.
                if(!string.IsNullOrEmpty(serialNumber))
                {
                    // No content source is passed, unlike CheckLocalContents, so the repository
                    // uses whatever its parameterless constructor selects.
                    var ipsContentRepo = new IpsContentRepo();
                    ipsContentRepo.PlatformId = serialNumber;
                    _logger.LogInfo (_infoId, string.Format ("Getting contents for {0}", serialNumber));
                    var ipsContents = await ipsContentRepo.GetAll (serialNumber, cancellationToken, progress);
                    // Updates the caller's InstallBase in place; Contents is reached through the
                    // declared Payload type, so no cast is needed.
                    requestSpecifier.Payload.InstallBase.Contents = ipsContents.ToList ();
                    response.Payload = new DordanorCheckUpdatesResponsePayload
                        {
                        InstallBase = requestSpecifier.Payload.InstallBase,
                        };
                    }
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
                }
            catch (Exception ex)
                {
                // Failures, including a missing Payload, InstallBase or PlatformInformation,
                // become a failed status, and the payload may still be the empty one set at
                // construction.
                response.Status = DordanorResponseMessages.FailedMessageData (ex);
                _logger.LogInfo (_infoId, ex.Message);
                }

            // Marked complete on both paths before the response is returned.
            response.Header.IsComplete = true;
            return response;
            }
        #endregion
        #endregion
        }
    }
