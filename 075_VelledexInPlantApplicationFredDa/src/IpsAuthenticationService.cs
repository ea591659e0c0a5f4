/*
 * Checks a user's name and password against the DORDANOR authentication service and turns its
 * Status into an AuthenticationServiceResult. ReadSavedDordanorUser reads a stored key/value pair
 * back into a FredUser. AuthenticateUserAsync unwraps the SecurePassword to plain text and awaits
 * IsValidEndUser. It then hands the returned Status to ProcessStatusReturn, which sets State,
 * UserAccount and Message and logs failed inner statuses. Each call creates its own
 * DordanorUserAuthentication, so the logger is the only state the methods share.
 */
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Service;
using System;
using System.Threading;
using System.Threading.Tasks;
using Status = Velledex.InPlant.Common.Status.Status;
using System.Reflection;
using System.Linq;
using Velledex.InPlant.Common.Logging.Log4Net;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class IpsAuthenticationService : IAuthenticationService
    {
        #region Ctor
        /// <summary>
        /// Check DORDANOR.NET to make sure that the user is properly authenticated and has the permissions required to use FRED.
        /// </summary>
        public IpsAuthenticationService()
        {
           // The logger is keyed to the type that declares this constructor, which is this class.
           _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// On-Load check if saved..
        /// </summary>
        /// <returns></returns>
        public async Task<AuthenticationServiceResult> ReadSavedDordanorUser()
        {
            AuthenticationServiceResult retValue = new AuthenticationServiceResult();
            DordanorUserAuthentication authentication = new DordanorUserAuthentication();

            // The saved account arrives as a key/value pair: the key becomes UserName and the
            // value becomes SecurePassword. State and Message are not set here, so they keep
            // whatever values AuthenticationServiceResult starts with.
            var user = authentication.ReadSavedDordanorUser();
            var dordanorUserAccount = await user;
            var converter = new StringToolkit();
            retValue.UserAccount = new FredUser
            {
                UserName = dordanorUserAccount.Key,
                SecurePassword = dordanorUserAccount.Value
            };
            return retValue;
        }

        /// <summary>
        /// Authenticate the user asynchronously.
        /// </summary>
        /// <param name="userAccount"></param>
        /// <param name="token"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public async Task<AuthenticationServiceResult> AuthenticateUserAsync(IUserAccount userAccount, CancellationToken token, IProgress<Common.Interfaces.Models.Progress.AuthenticationProgressResult> progress)
        {
            var tcs = new TaskCompletionSource<Common.Interfaces.Models.DataTransferObjects.AuthenticationServiceResult>();
            var converter = new StringToolkit();
            // IsValidEndUser takes the password as a plain string, so the SecureString is
            // unwrapped first.
            string password = converter.ConvertToUnSecureString(userAccount.SecurePassword);

            AuthenticationServiceResult retValue = new AuthenticationServiceResult();
            DordanorUserAuthentication authentication = new DordanorUserAuthentication();
            // There is no try/catch, so an exception thrown by the service call reaches the caller
            // through the returned task.
            Status retStatus = await authentication.IsValidEndUser(userAccount.UserName, password);
            // The result built by ProcessStatusReturn replaces the empty one created above.
            retValue = ProcessStatusReturn(retStatus, userAccount);
            // The local TaskCompletionSource is completed with the same result, but callers
            // receive the async method's own task.
            tcs.SetResult(retValue);
            return retValue;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Converts the return from the IP&S API call to the Fred version of the authentication service result.  This is used
        /// to protect upstream layers from change in this layer and below.
        /// </summary>
        /// <param name="retStatus"></param>
        /// <param name="userAccount"></param>
        /// <returns></returns>
        private AuthenticationServiceResult ProcessStatusReturn(Status retStatus, IUserAccount userAccount)
        {
            var retValue = new AuthenticationServiceResult();
            #region Take this out later
            // Inside this branch IsSuccessful is true, so the conditional below always picks
            // Authenticated.
            if (retStatus.IsSuccessful)
            {
                retValue.UserAccount = userAccount;
                retValue.State = retStatus.IsSuccessful ? UserAuthenticationState.Authenticated : UserAuthenticationState.NotAuthenticated;
            }
            else
            {
                // The top-level StatusData becomes the Message only when it is a string. Any other
                // type, such as an Exception, leaves Message unset.
                if (retStatus.StatusData is string)
                {
                    retValue.Message = (string)retStatus.StatusData;
                }

                // Only direct inner statuses that failed are logged, and nested ones are not
                // visited. An Exception payload goes to Exception() and a string payload goes to
                // Error(), while other payload types are not logged.
                if (retStatus.InnerStatuses.Any())
                {
                    foreach (Status status in retStatus.InnerStatuses)
                    {
                        if (!status.IsSuccessful)
                        {

                            var innerStatus = status.StatusData;

                            if (innerStatus is Exception)
                            {
                                _logger.Exception((Exception)innerStatus);
                            }

                            if (innerStatus is string)
                            {
                                _logger.Error((string)innerStatus);
                            }

                            retValue.State = UserAuthenticationState.NotAuthenticated;
                            retValue.UserAccount = userAccount;
                        }
                    }
                }
                // Whatever the inner statuses held, every failure ends as NotAuthenticated with
                // the account attached, so the caller still knows which user failed.
                retValue.State = UserAuthenticationState.NotAuthenticated;
                retValue.UserAccount = userAccount;
            }
            #endregion
            return retValue;
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Set once in the constructor and used only to log inner failures.
        /// </summary>
        private ILogger _logger;

        #endregion
    }
}
