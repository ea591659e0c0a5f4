/*
 * Answers a check-updates request from a local content repository. It first resolves the platform
 * serial number to its parent serial number. It then reads that platform's contents and
 * registration files from the repository at the payload's content source location. The contents
 * replace the request's install base contents, and the install base is returned with the
 * registration files in a success response. Any exception turns the response into a failed one and
 * is logged, and in both cases the header is marked complete before returning.
 */
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class CheckLocalContents : ICheckUpdates
    {
        private IDordanorLogger _logger;
        private string _infoId = string.Empty;
        /// <summary>
        /// Settings read from the user configuration. Only the IpsContentRepository value is used,
        /// to tell whether the request names a content location other than the configured one.
        /// </summary>
        private readonly ISettings _settings = new AppConfigSettings(Configuration.User);

        public CheckLocalContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Alternative constructor that takes the logger from the Unity container instead of
        /// receiving it directly.
        /// </summary>
        public CheckLocalContents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;
            // IsComplete starts false and is set true only after the try/catch has finished,
            // whatever the outcome.
            var response = new DordanorResponse()
            {
                Header = new DordanorResponseHeader()
                {
                    ResponseId = Guid.NewGuid(),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false
                }
            };

            try
            {
                // Normalize the platform ID.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                var platformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;

                // The payload is cast to DordanorCheckUpdatesRequestPayload, so any other payload type
                // fails here with an InvalidCastException and produces a failed response.
                var contentSourceLocation = ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).ContentSourceLocation;
                var repo = new IpsContentRepo(contentSourceLocation);
                repo.PlatformId = platformId;


                // GetAll runs on a thread pool thread with the same token and progress reporter.
                // Any exception it throws, including a cancellation, ends in the catch below as a
                // failed response.
                var contents = await Task.Run(() => repo.GetAll(platformId, cancellationToken, progress)).ConfigureAwait(false);

                // Update the connection string if the location if different than the configured content source location
                if (!string.IsNullOrEmpty(contentSourceLocation) && contentSourceLocation != _settings.GetValue("IpsContentRepository"))
                {
                    // The override is set after the contents were read and before GetAllRfs, so of
                    // the two lookups only the registration-file query runs with it set. An empty
                    // location, or one equal to the configured value, leaves the connection string
                    // untouched.
                    repo.RfConnectionString =
                        ((DordanorCheckUpdatesRequestPayload)requestSpecifier.Payload).ContentSourceLocation;
                }

                var rfs = await Task.Run(() => repo.GetAllRfs(platformId));

                // The request's install base is changed in place, and that same object is returned
                // in the response payload.
                requestSpecifier.Payload.InstallBase.Contents = contents.ToList();

                response.Payload =
                    new DordanorCheckUpdatesResponsePayload()
                    {
                        InstallBase = requestSpecifier.Payload.InstallBase,
                        RegistrationFile = rfs.ToList()
                    };

                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception ex)
            {
                response.Status = DordanorResponseMessages.FailedMessageData(ex);

                _logger.LogException("CheckLocal", ex);
            }

            // Reached on both the success and the failure path.
            response.Header.IsComplete = true;

            return response;
        }

    }
}
