using GalaSoft.MvvmLight.Command;
using UpgradeStudio.Managers;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The landing page: a button for each job, each switching the main window to its page.
    /// </summary>
    public class LandingPageViewModel : ViewModelBase
    {
        public LandingPageViewModel(INavigationManager navigationManager)
        {
            ActivateTrexCommand = new RelayCommand(() => navigationManager.GotoView(ViewType.Activate));
            CheckForUpgradesCommand = new RelayCommand(() => navigationManager.GotoView(ViewType.AddContent));
            UpdateHandheldsCommand = new RelayCommand(() => navigationManager.GotoView(ViewType.Update));
            TransferCommand = new RelayCommand(() => navigationManager.GotoView(ViewType.FileTransfer));
            SecurityCommand = new RelayCommand(() => navigationManager.GotoView(ViewType.Security));
            DeviceManagerCommand = new RelayCommand(() => navigationManager.GotoView(ViewType.DeviceManager));
        }

        public RelayCommand ActivateTrexCommand { get; private set; }
        public RelayCommand CheckForUpgradesCommand { get; private set; }
        public RelayCommand UpdateHandheldsCommand { get; private set; }
        public RelayCommand TransferCommand { get; private set; }
        public RelayCommand SecurityCommand { get; private set; }
        public RelayCommand DeviceManagerCommand { get; private set; }
    }
}
