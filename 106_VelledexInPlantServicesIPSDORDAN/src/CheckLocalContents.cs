/*
 * Answers a check-updates request by reading the platform's contents and registration files from
 * an IpsContentRepo built on the request's content source location. ProcessTask starts an
 * incomplete response tied to the request id, fetches the contents, then the registration files,
 * and marks the response complete whether it succeeded or failed. The fetched contents are written
 * into the request's own InstallBase, and the response payload carries that same InstallBase
 * object. Both constructors only obtain the logger.
 */
#region Imports
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Unity;
using Velledex.InPlant.Common.Helpers;
#endregion

//==============================================================================================================================
namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
    {
    public class CheckLocalContents : ICheckUpdates
        {
        #region Members
        /// <summary>
        /// Source identifier passed to the logger when a failure is logged.
        /// </summary>
        private const string _infoId = "CheckLocalContents";    
        private IDordanorLogger _logger;
        /// <summary>
        /// Created per instance rather than injected; ProcessTask reads it only to compare the
        /// request's content source with the configured IpsContentRepository value.
        /// </summary>
        private readonly ISettings _settings = new AppConfigSettings(Configuration.User);
        #endregion

        //==============================================================================================================================

        #region Construction/Termination
        public CheckLocalContents (IDordanorLogger logger)
            {
            _logger = logger;
            }

        /// <summary>
        /// Resolves IDordanorLogger from the Unity container, so it must be registered there or
        /// construction fails before ProcessTask is ever called.
        /// </summary>
        public CheckLocalContents (IUnityContainer container)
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
            // Built before the try, so requestSpecifier and its Header must be non-null; from here
            // on, failures are caught and reported in the response. Each call gets a fresh
            // ResponseId, while RequestId links the reply back to the request.
            DordanorResponse response = new DordanorResponse ()
                {
                Header = new DordanorResponseHeader ()
                    {
                    ResponseId = Guid.NewGuid (),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false,
                    }
                };

            try
                {
                // Read before the cast below, so a missing Payload, InstallBase or
                // PlatformInformation surfaces as an exception that the handler turns into a
                // failed response.
                var serialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                // Throws InvalidCastException when the payload is not an
                // DordanorCheckUpdatesRequestPayload; the catch below turns that into a failed
                // response.
                var contentSource = ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).ContentSourceLocation;
                // The repository is pointed at the request's content source, and PlatformId is set
                // to the same serial number that GetAll receives.
                var contentRepo = new IpsContentRepo (contentSource);
                contentRepo.PlatformId = serialNumber;
                var contents = await contentRepo.GetAll(serialNumber, cancellationToken, progress);

                // Check for source db override / IPS 5612
                // If source db is not configured in DORDANOR.config, then try to get it from the update payload
                // the systems manager sends (which uses system settings at the time the package was created) 
                if (!String.IsNullOrEmpty(contentSource) && 
                        contentSource != _settings.GetValue(nameof(SettingName.IpsContentRepository)))
                    {
                        // Only the registration file lookup sees this override, because the
                        // contents were already fetched above. For example, a non-empty source
                        // that differs from the configured IpsContentRepository setting becomes
                        // RfConnectionString, while an empty source or one equal to the setting
                        // leaves RfConnectionString untouched.
                        contentRepo.RfConnectionString = 
                            ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).ContentSourceLocation;
                    }
                    
                var regFiles = await contentRepo.GetAllRfs(serialNumber);

                ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).InstallBase.Contents = contents.ToList ();
                // The response shares the request's InstallBase instance, which now holds the
                // contents, and adds the registration files as a list.
                response.Payload = new DordanorCheckUpdatesResponsePayload
                    {
                    InstallBase = requestSpecifier.Payload.InstallBase,
                    RegistrationFile = regFiles.ToList(),
                    };
                response.Status = DordanorResponseMessages.SuccessfulMessageData ();
                }
            catch (Exception ex)
                {
                // A failure before the payload is assigned leaves Payload unset, so callers must
                // check Status; only the exception message is logged.
                response.Status = DordanorResponseMessages.FailedMessageData (ex);
                _logger.LogInfo (_infoId, ex.Message);
                }

            // Set on both paths so a caller can tell a finished response, successful or failed,
            // from one still in progress.
            response.Header.IsComplete = true;
            return response;
            }
        #endregion

        #endregion
        }
    }
