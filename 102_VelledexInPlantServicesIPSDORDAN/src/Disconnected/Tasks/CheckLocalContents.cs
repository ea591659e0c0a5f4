/*
 * Answers a check-updates request from a local content source. The request's serial number is
 * first replaced by its parent serial. An IpsContentRepo built on the payload's
 * ContentSourceLocation then supplies all content records and registration files for that serial.
 * The contents are written into the request's InstallBase, and that same object goes back in the
 * response together with the registration files, while any exception becomes a failed status and a
 * log entry.
 */
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Common.DataTransferObjects;
using System.Linq;
using System.Collections.Generic;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    public class CheckLocalContents : ICheckUpdates
    {
        private IDordanorLogger _logger;
        /// <summary>
        /// Set from the request's log id at the start of every ProcessTask call and used to tag the
        /// failure log entry; as instance state, each call overwrites it.
        /// </summary>
        private string _infoId = string.Empty;
        readonly ISettings _settings = new AppConfigSettings(Configuration.User);

        public CheckLocalContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public CheckLocalContents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;

            // Payload is not set here, so a failed request returns a response carrying only Header
            // and Status.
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
                // This changes the caller's request object, so the lookups and the returned
                // InstallBase both use the parent serial.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);

                var platformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                // The cast assumes the concrete payload type; any other type throws
                // InvalidCastException, which the catch turns into a failed status.
                var contentSourceLocation = ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).ContentSourceLocation;
                IQueryable<Content> contents;
                IEnumerable<RegistrationFile> registrationFiles;

                var ipsContentRepo = new IpsContentRepo(contentSourceLocation)
                {
                    PlatformId = platformId
                };
                contents = await ipsContentRepo.GetAll(platformId, cancellationToken, progress).ConfigureAwait(false);
                // Registration files come from the request's location only when it is given and
                // differs from the configured IpsContentRepository value; otherwise
                // RfConnectionString is left unset here. This must run before GetAllRfs to take
                // effect.
                if(!string.IsNullOrEmpty(contentSourceLocation) && contentSourceLocation != _settings.GetValue("IpsContentRepository"))
                {
                    ipsContentRepo.RfConnectionString = ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).ContentSourceLocation;
                }
                registrationFiles = await ipsContentRepo.GetAllRfs(platformId);

                // ToList enumerates the returned queryable inside the try, so errors raised while
                // enumerating are also reported as a failure.
                requestSpecifier.Payload.InstallBase.Contents =  contents.ToList();

                response.Payload = new DordanorCheckUpdatesResponsePayload
                {
                    InstallBase = requestSpecifier.Payload.InstallBase,
                    RegistrationFile = registrationFiles.ToList()
                };
                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception ex)
            {
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogInfo(_infoId, ex.Message);
            }

            response.Header.IsComplete = true;

            return response;
        }
    }
}
