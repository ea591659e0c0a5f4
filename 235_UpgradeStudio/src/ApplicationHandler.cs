/*
 * Static bridge from any code to the main window's MainViewModel, used to toggle the progress
 * background and mark views for refresh; ParentWindow must be assigned first.
 */
using System.Windows;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio
{
    internal class ApplicationHandler
    {
        public static MainWindow ParentWindow { get; set; }

        /// <summary>
        /// Yields null when no window is set or its DataContext is not a MainViewModel.
        /// </summary>
        private static MainViewModel ParentViewModel
        { get
            {
                MainViewModel viewModel = null;
                if (ParentWindow != null && ParentWindow.DataContext != null && ParentWindow.DataContext is MainViewModel)
                {
                    viewModel = (MainViewModel)ParentWindow.DataContext;
                }
                return viewModel;
            }
        }

        public static void SetProgressBackgroundVisbility(Visibility visibility)
        {
            ParentViewModel.ProgressBackgroundVisibility = visibility;
        }

        public static void TagViewsToRefresh(params ViewType[] views)
        {
            // Queues the handler on the UI dispatcher without waiting; the object array makes the
            // views array a single argument.
            Application.Current.Dispatcher.BeginInvoke(new System.Action<ViewType[]>(TagViewsToRefreshHandler), new object[] { views });
        }

        public static void TagViewsToRefreshHandler(params ViewType[] views)
        {
            // Does nothing when no view model is reachable.
            if (ParentViewModel != null)
            {
                ParentViewModel.TagViewsToRefresh(views);
            }
        }
    }
}
