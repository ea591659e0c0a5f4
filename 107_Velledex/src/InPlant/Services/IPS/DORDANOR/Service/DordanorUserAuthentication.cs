/*
 * Checks a user name and password by sending an authenticate-user request through a DORDANOR
 * request sender and returning the status from its response. It also reads a stored credential
 * from a file-backed user manager, whose location comes from the UsersRepository setting in the
 * user configuration. The constructor builds that manager, so each instance reads the setting
 * once, at creation. Both public methods catch every exception and return a failure status or an
 * empty pair instead of throwing.
 */
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Common.UserManager;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Service
{
   // Authenticates end users against DORDANOR and reads the saved DORDANOR user.

    public class DordanorUserAuthentication
    {
        #region members

        /// <summary>
        /// Source name passed to the logger so that logged exceptions can be traced to this class.
        /// </summary>
        const string _infoId = "DordanorUserAuthentication";
        private IUserManager _userManager;


        #endregion

        #region constructors

        /// <summary>Constructor.  </summary>
        public DordanorUserAuthentication()
        {
            // Nothing here is caught, so a failure while reading configuration or creating the
            // manager escapes from the constructor.
            var appConfigSettings = new AppConfigSettings(Configuration.User);
            _userManager = new FileUserManager(appConfigSettings.GetValue("UsersRepository"));
        }

        public async Task<Status> IsValidEndUser(string userName, string password)
        {
            try
            {

                // Called before the request is built, and its result is discarded.
                DordanorServicesHelper.GetDordanorUserContext();

                DordanorAuthenticateUserRequestSpecifier dordanorAuthenticateUserRequest = new DordanorAuthenticateUserRequestSpecifier();
                dordanorAuthenticateUserRequest.Header = new DordanorRequestHeader()
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.AuthenticateUser,
                    AuthenticationCredentials = new DordanorAuthenticationCredentials()
                    {
                        UserName = userName,
                        Password = password
                    }
                };

                // Authentication needs only the credentials in the header, so the request carries
                // no payload.
                dordanorAuthenticateUserRequest.Payload = null;
                
                IDordanorRequestSender sender = new DordanorRequestSender();
                // This source is never cancelled, so the request runs until the sender finishes or
                // throws.
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                DordanorResponse dordanorResponse = await sender.ProcessRequest(dordanorAuthenticateUserRequest, cancellationTokenSource.Token, new Progress<DordanorRequestProgress>(ReportProgress));


                return dordanorResponse.Status;
            }
            catch (Exception e)
            {
                // Failures from the sender or earlier steps become a failure status rather than
                // reaching the caller.
                return DordanorResponseMessages.FailedMessageData(e);
            }

        }

        /// <summary>
        /// Marked async but awaits nothing, so the task completes synchronously.
        /// </summary>
        public async Task<KeyValuePair<string, SecureString>> ReadSavedDordanorUser()
        {
            try
            {
                var dordanorCredential = _userManager.GetCredential(null);
                // If no credential is stored, the caller gets a default pair with a null name and
                // a null password, the same result as an exception.
                if (dordanorCredential == null) { return new KeyValuePair<string, SecureString>(); }
                return new KeyValuePair<string, SecureString>(dordanorCredential.Username, dordanorCredential.Password);
            }
            catch (Exception e)
            {
                _logger.LogException(_infoId, e);
                return new KeyValuePair<string, SecureString>();
            }
        }

        #endregion
        #region private methods

        static void ReportProgress(DordanorRequestProgress obj)
        {
            // Progress reports go only to the console.
            Console.WriteLine(obj.PercentCompletedValue);
        }
        /// <summary>
        /// Initialized at declaration, so the logger exists before the constructor body runs.
        /// </summary>
        readonly Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.IDordanorLogger _logger = new Velledex.InPlant.Services.IPS.DORDANOR.Common.DordanorLogger();

        #endregion
    }
}
