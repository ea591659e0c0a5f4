using System;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using UpgradeStudio.Model;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The DORDANOR sign-in of the main window (LoginView): the user name, the password the view
    /// hands over through SetPasswordCommand, sign-in and sign-out. A signed-in user is the one
    /// every DORDANOR request is made for (DordanorConnectionInfo.DORDANORUser).
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly ILogger _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _userName;
        private SecureString _password = new SecureString();
        private string _authenticationMessage;

        public LoginViewModel(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
            SetPasswordCommand = new RelayCommand<SecureString>(password => _password = password ?? new SecureString());
            SignInCommand = new RelayCommand(() => SignInAsync());
            LogoutCommand = new RelayCommand(Logout);

            if (DordanorConnectionInfo.DORDANORUser != null)
            {
                _userName = DordanorConnectionInfo.DORDANORUser.UserName;
            }
        }

        /// <summary>
        /// Raised after a sign-in or sign-out, so the unit list can be refreshed for the user.
        /// </summary>
        public event Action LoginStateChanged;

        public RelayCommand<SecureString> SetPasswordCommand { get; private set; }

        public RelayCommand SignInCommand { get; private set; }

        public RelayCommand LogoutCommand { get; private set; }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; RaisePropertyChanged("UserName"); }
        }

        public string AuthenticationMessage
        {
            get { return _authenticationMessage; }
            set { _authenticationMessage = value; RaisePropertyChanged("AuthenticationMessage"); }
        }

        public async Task SignInAsync()
        {
            if (string.IsNullOrWhiteSpace(UserName))
            {
                AuthenticationMessage = MainResources.DordanorLoginEnterUserName;
                return;
            }

            AuthenticationMessage = string.Empty;
            try
            {
                var user = new UpgradeStudioUser { UserName = UserName.Trim(), SecurePassword = _password };
                var result = await _authenticationService.AuthenticateUserAsync(user, CancellationToken.None,
                    new Progress<AuthenticationProgressResult>());

                if (result.State == UserAuthenticationState.Authenticated || result.State == UserAuthenticationState.Successful)
                {
                    DordanorConnectionInfo.DORDANORUser = user;
                    DordanorConnectionInfo.DORDANORUserIsLoggedIn = true;
                }
                else
                {
                    bool matched;
                    AuthenticationMessage = string.IsNullOrEmpty(result.Message)
                        ? MainResources.DordanorLoginInvalidCredential
                        : ResourceMessageMapper.GetDORDANORMessage(result.Message, out matched);
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                AuthenticationMessage = MainResources.DordanorLoginCannotConnectToServer;
            }
            finally
            {
                OnLoginStateChanged();
            }
        }

        public void Logout()
        {
            DordanorConnectionInfo.DORDANORUserIsLoggedIn = false;
            DordanorConnectionInfo.DORDANORUser = null;
            _password = new SecureString();
            UserName = string.Empty;
            AuthenticationMessage = string.Empty;
            OnLoginStateChanged();
        }

        private void OnLoginStateChanged()
        {
            var handler = LoginStateChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
