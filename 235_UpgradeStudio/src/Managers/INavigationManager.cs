using System;
using System.Windows;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.Managers
{
    /// <summary>
    /// Switches the main window's page. LastView is the page shown last, to which a dialog returns.
    /// </summary>
    public interface INavigationManager
    {
        event Action<ViewType> ViewChanged;

        ViewType LastView { get; }

        Window CurrentModalWindow { get; set; }

        void GotoView(ViewType viewType);
    }
}
