using Velledex.InPlant.Application.Fred.Common.Helpers;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The main window's status line: the signed-in DORDANOR user.
    /// </summary>
    public class MainViewStatusBarModel : ViewModelBase
    {
        public string UserName
        {
            get { return DordanorConnectionInfo.DORDANORUserIsLoggedIn && DordanorConnectionInfo.DORDANORUser != null ? DordanorConnectionInfo.DORDANORUser.UserName : string.Empty; }
        }

        public void Refresh()
        {
            RaisePropertyChanged("UserName");
        }
    }
}
