using Velledex.InPlant.Application.Fred.Common.Helpers;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The main window's status bar: the signed-in DORDANOR user and whether DORDANOR is reached.
    /// </summary>
    public class MainViewStatusBarModel : ViewModelBase
    {
        public string UserName
        {
            get { return DordanorConnectionInfo.DORDANORUserIsLoggedIn && DordanorConnectionInfo.DORDANORUser != null ? DordanorConnectionInfo.DORDANORUser.UserName : string.Empty; }
        }

        public bool IsConnectedToDordanor
        {
            get { return DordanorConnectionInfo.IsConnectedToDordanor; }
        }

        public void Refresh()
        {
            RaisePropertyChanged("UserName");
            RaisePropertyChanged("IsConnectedToDordanor");
        }
    }
}
