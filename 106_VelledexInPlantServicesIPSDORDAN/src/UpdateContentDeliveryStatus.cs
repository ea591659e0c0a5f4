using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    /// <summary>
    /// Mock status update task. It logs the status type and always reports success without storing
    /// anything.
    /// </summary>
    public class UpdateContentDeliveryStatus : IUpdateContentDeliveryStatus
    {
        private const string _infoId = "UpdateContentDeliveryStatus";
        private IDordanorLogger _logger;

        /// <summary>
        /// Instantiate the UpdateContentDeliveryStatus task
        /// </summary>
        /// <param name="logger">An IDordanorLogger object to record progress</param>
        public UpdateContentDeliveryStatus(IDordanorLogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Instantiate the UpdateContentDeliveryStatus task
        /// </summary>
        /// <param name="container">An Unity container</param>
        public UpdateContentDeliveryStatus(IUnityContainer container)
        {
            // The container must already have an IDordanorLogger registered.
            _logger = container.Resolve<IDordanorLogger>();
        }
        /// <summary>
        /// Process a InPlant PPRC ContentDeliveryStatus request
        /// </summary>
        /// <param name="requestSpecifier">A content delivery status request</param>
        /// <param name="userContext">A user context containing the authenticated user</param>
        /// <param name="cancellationToken">For future expansion, not yet implemented</param>
        /// <param name="progress">For future expansion, not yet implemented</param>
        /// <returns></returns>
        public async Task<DordanorResponse> ProcessTask(DordanorContentdeliveryStatusRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // mimic PPRC C1
            await Task.Delay(0);

            // The status type is only logged. Nothing is sent or kept.
            _logger.LogInfo(_infoId, $"Sending ContentDeliveryStatus:{requestSpecifier.ContentDeliveryStatusType}: Not yet implemented");

            // The response id is Guid.Empty rather than a new id, so responses from this task
            // cannot be told apart by ResponseId.
            DordanorResponseHeader responseHeader = new DordanorResponseHeader() { ResponseId = System.Guid.Empty, RequestId = requestSpecifier.Header.RequestId, IsComplete = false };

            // The header and payload are read without null checks and outside any try, so a
            // missing header or payload throws to the caller instead of producing a failed
            // response.
            DordanorResponse response = new DordanorResponse()
            {
                Header = responseHeader,
                Payload = new DordanorContentdeliveryStatusResponsePayload() { InstallBase = requestSpecifier.Payload.InstallBase }
            };
            // Success is returned whatever the status type is.
            response.Status = DordanorResponseMessages.SuccessfulMessageData();
            response.Header.IsComplete = true;

            return response;
        }
    }
}
