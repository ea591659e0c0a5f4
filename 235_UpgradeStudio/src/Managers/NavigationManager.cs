using System;
using System.Windows;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.Managers
{
    /// <summary>
    /// Keeps the page shown last and tells the page host (MainViewModel) which page to show.
    /// </summary>
    public class NavigationManager : INavigationManager
    {
        public event Action<ViewType> ViewChanged;

        public ViewType LastView { get; private set; }

        public Window CurrentModalWindow { get; set; }

        public void GotoView(ViewType viewType)
        {
            LastView = viewType;
            var handler = ViewChanged;
            if (handler != null)
            {
                handler(viewType);
            }
        }
    }
}
