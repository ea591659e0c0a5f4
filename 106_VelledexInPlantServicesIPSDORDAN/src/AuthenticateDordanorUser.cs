using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    /// <summary>
    /// Used to handle all requests to authenticate a user in this DORDANOR
    /// </summary>
    public class AuthenticateDordanorUser : IAuthenticateUser
    {
        /// <summary>
        /// The logger instance used to log information messages
        /// </summary>
        private IDordanorLogger _logger;

        /// <summary>
        /// The const which hold the key for log information 
        /// </summary>
        private const string _infoId = "AuthenticateDordanorUser";

        /// <summary>
        /// Initialize a new instance of <see cref="AuthenticateDordanorUser"/>
        /// </summary>
        /// <param name="logger">The instance used to log information messages</param>
        public AuthenticateDordanorUser(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Provides a new instance of <see cref="IAuthenticateUser"/> with a Unity Container
        /// </summary>
        /// <param name="container"></param>
        public AuthenticateDordanorUser(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        /// <inheritdoc/>
        public async Task<DordanorResponse> ProcessTask(DordanorAuthenticateUserRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            DordanorResponseHeader responseHeader;
            DordanorResponse response;

            // A null request header throws here, before any status is set, and the exception
            // reaches the caller.
            responseHeader = new DordanorResponseHeader
            {
                ResponseId = Guid.Empty,
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };
            // The response identifier stays empty, unlike activation responses, which get a new
            // identifier.
            response = new DordanorResponse { Header = responseHeader };

            _logger.LogInfo(_infoId, "Disconnected User Authenticationis not yet implemented.");
            // Completes at once; it only lets the method keep its async signature.
            await Task.Delay(0);

            // Every login is reported as successful, whatever the credentials, user context or
            // cancellation state.
            response.Status = DordanorResponseMessages.SuccessfulMessageData();
            response.Header.IsComplete = true;

            return response;
        }
    }
}
