/*
 * Checks user credentials against the cloud service and, on success, stores them locally through a
 * file-based user manager. Both constructors build that FileUserManager from the UsersRepository
 * setting in the user configuration. ProcessTask forces the request type to credential
 * authentication, maps the request and sends it through
 * CloudServicesCryptography.ProcessRequestWithCrypto. It then maps the reply, and only a
 * successful reply leads to SaveLoginDordanorUser. Errors are logged and returned as a fixed
 * failed status, and the response header is marked complete before returning.
 */
using System;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using System.Threading;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Velledex.InPlant.Common.UserManager;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class AuthenticateDordanorUser : Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks.IAuthenticateUser
    {
        #region constructor
        public AuthenticateDordanorUser(IDordanorLogger logger)
        {
            _container = new UnityContainer();
            _logger = logger;
            var appConfigSettings = new Velledex.InPlant.Common.Configurations.AppConfigSettings(Velledex.InPlant.Common.Configurations.Configuration.User);
            // Credentials are persisted at the location named by the UsersRepository key of the
            // user-level configuration.
            _userManager = new Velledex.InPlant.Common.UserManager.FileUserManager(appConfigSettings.GetValue("UsersRepository"));
        }

        /// <summary>
        /// This constructor stores the container it is given; an instance built with just a logger
        /// uses a new container of its own to reach the cloud.
        /// </summary>
        public AuthenticateDordanorUser(IUnityContainer container)
        {
            _container = container;
            // The logger comes from the container, so it has to be registered there before this
            // constructor runs.
            _logger = _container.Resolve<IDordanorLogger>();
            var appConfigSettings = new Velledex.InPlant.Common.Configurations.AppConfigSettings(Velledex.InPlant.Common.Configurations.Configuration.User);
            _userManager = new Velledex.InPlant.Common.UserManager.FileUserManager(appConfigSettings.GetValue("UsersRepository"));
        }
        #endregion

        #region Task Specifics
        public async Task<Interfaces.Specifiers.DordanorResponse> ProcessTask(Interfaces.Specifiers.DordanorAuthenticateUserRequestSpecifier requestSpecifier, Interfaces.Specifiers.DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // Also stored for SaveLoginDordanorUser, which logs under this id.
            _infoId = requestSpecifier.Header.LogId;
            var responseSpecifierHeader = new Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorResponseHeader() { ResponseId = System.Guid.Empty, RequestId = requestSpecifier.Header.RequestId, IsComplete = false };
            var responseSpecifier = new Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorResponse()
            {
                Header = responseSpecifierHeader
            };
            try
            {
                // Checked once before the cloud call; a cancellation requested after this point is
                // not observed.
                cancellationToken.ThrowIfCancellationRequested();

                // set to authentication type
                requestSpecifier.Header.RequestType = Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers.DordanorRequestType.AuthenticateUserCredentials;

                var request = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
                // Credentials go through ProcessRequestWithCrypto, whereas the activation task
                // uses plain ProcessRequest.
                var response = await _container.Resolve<CloudServicesCryptography>().ProcessRequestWithCrypto(request);

                responseSpecifier = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, response);
                if (!responseSpecifier.Status.IsSuccessful)
                {
                    responseSpecifier.Status = CloudServicesObjectMapper.MapFailedResponseMessageString(requestSpecifier.Header.RequestType, responseSpecifier.Status);
                }
                else
                {
                    // Saving happens only after the cloud accepts the credentials; a failure while
                    // saving is logged inside SaveLoginDordanorUser and leaves the successful
                    // status unchanged.
                    await SaveLoginDordanorUser(requestSpecifier.Header.AuthenticationCredentials);
                }

            }
            catch (Exception e)
            {
                // Every exception, cancellation included, reaches the caller as the same fixed
                // cloud-service error; the actual exception goes only to the log.
                responseSpecifier.Status = DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.DordanorCloudServiceProcessException);
                this._logger.LogException(requestSpecifier.Header.LogId.ToString(), e);
            }

            // MapResponse builds a new response whose header may be null; in that case the
            // original header carrying the request id is restored.
            if (responseSpecifier.Header == null) 
            {
                responseSpecifier.Header = responseSpecifierHeader;
            }
            // No progress is reported by this task; IsComplete is set on both the success and
            // failure paths.
            responseSpecifier.Header.IsComplete = true;
            return responseSpecifier;

        }

        public async Task SaveLoginDordanorUser(Interfaces.Specifiers.DordanorAuthenticationCredentials dordanorUser)
        {
            try
            {
                // The plain password is turned into a secure string before it is stored with the
                // user name.
                _userManager.SaveCredential(new DordanorCredential(dordanorUser.UserName, Velledex.InPlant.Common.Crypthograpy.SystemSecurity.SecureStringCrypthograpy.ToSecureString(dordanorUser.Password)));
            }
            catch (Exception e)
            {
                // Save errors are swallowed after being logged under the log id kept by the latest
                // ProcessTask call.
                this._logger.LogException(_infoId, e);
            }
        }

        #endregion

        #region private properties
        private IDordanorLogger _logger;
        private IUnityContainer _container;
        
        private IUserManager _userManager;
        
        private string _infoId =  string.Empty;
        #endregion
    }
}
