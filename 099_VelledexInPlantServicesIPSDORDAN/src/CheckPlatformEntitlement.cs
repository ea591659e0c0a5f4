/*
 * Resolves a platform's serial number to its parent serial number and validates it. When a serial
 * number remains, it reads that platform's contents from a local content repository built without
 * a location argument. The contents replace the install base contents in the request, and the
 * install base is returned in the response payload; no registration files are looked up here. An
 * empty serial number skips the lookup but still yields a success status with an empty payload.
 * Exceptions are logged under the request's log ID and give a failed status, and the header is
 * marked complete either way.
 */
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
    public class CheckPlatformEntitlement : ICheckUpdates
    {
        private IDordanorLogger _logger;
        /// <summary>
        /// Log ID copied from the request header, used to tag both the info and the exception log
        /// entries.
        /// </summary>
        private string _infoId = string.Empty;

        public CheckPlatformEntitlement(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public CheckPlatformEntitlement(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;
            // The payload starts as an empty DordanorCheckUpdatesResponsePayload, so a failed or
            // skipped lookup still returns a non-null payload.
            var response = new DordanorResponse()
            {
                Header = new DordanorResponseHeader()
                {
                    ResponseId = Guid.NewGuid(),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false
                },
                Payload = new DordanorCheckUpdatesResponsePayload()
            };

            try
            {
                // Normalize the platform ID.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);

                // Get contents and add them to the request.
                var serialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                // With a null or empty serial number there is no repository call, the payload
                // stays empty, and the status below is still success.
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    var repo = new IpsContentRepo{PlatformId = serialNumber};
                    // GetAll is awaited directly here rather than through Task.Run. Any exception
                    // it throws, including a cancellation, ends in the catch block.
                    var contents = await repo.GetAll(serialNumber, cancellationToken, progress);
                    requestSpecifier.Payload.InstallBase.Contents = contents.ToList();

                    // Replaces the empty payload with one holding the updated install base;
                    // RegistrationFile is left unset.
                    response.Payload = new DordanorCheckUpdatesResponsePayload()
                    {
                        InstallBase = requestSpecifier.Payload.InstallBase
                    };

                    _logger.LogInfo(_infoId, "LocalContents:" + requestSpecifier.Payload.InstallBase.Contents);
                }

                response.Status = DordanorResponseMessages.SuccessfulMessageData();

            }
            catch (Exception ex)
            {
                response.Status = DordanorResponseMessages.FailedMessageData(ex);

                _logger.LogException(_infoId, ex);

            }

            // Set on both the success and the failure path, after the catch.
            response.Header.IsComplete = true;

            return response;

        }

    }
}
