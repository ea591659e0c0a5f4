/*
 * Answers an authenticate-user request without reading any credentials or user context: it logs a
 * message under the request's log id and returns a response marked successful and complete.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    public class AuthenticateDordanorUser : IAuthenticateUser
    {
        private IDordanorLogger _logger;
        private string _infoId = String.Empty;

        public AuthenticateDordanorUser(IDordanorLogger logger)
        {
            this._logger = logger;
        }

        public AuthenticateDordanorUser(IUnityContainer container)
        {
            this._logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorAuthenticateUserRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            this._infoId = requestSpecifier.Header.LogId;
            // The response id is Guid.Empty rather than a new id, and the request id is copied
            // from the request header.
            var reponseHeader = new DordanorResponseHeader { ResponseId = Guid.Empty, RequestId = requestSpecifier.Header.RequestId, IsComplete = false };
            var response = new DordanorResponse { Header = reponseHeader };
            this._logger.LogInfo(this._infoId, "Disconnected User Authenticationis not yet implemented.");
            // Task.Delay(0) returns an already completed task, so this await finishes at once and
            // the rest of the method runs without yielding.
            await Task.Delay(0);
            // The status is set to success in every case.
            response.Status = DordanorResponseMessages.SuccessfulMessageData();
            response.Header.IsComplete = true;
            return response;
        }
    }
}
