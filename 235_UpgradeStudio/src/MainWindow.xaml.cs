using System.ComponentModel;
using System.Windows;
using UpgradeStudio.Properties;

namespace UpgradeStudio
{
    /// <summary>
    /// The main window: the menu of jobs, the sign-in and the page the navigation shows.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While a job is running, closing asks first; leaving releases the single-instance lock.
        /// </summary>
        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (ApplicationInfo.Instance.IsBusy &&
                MessageBox.Show(this, UpgradeStudioResources.MsgBoxUnfinishedTasks, UpgradeStudioResources.MsgBoxExitUpgradeStudio,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            StartUpHandler.ReleaseApplication();
            Application.Current.Shutdown();
        }
    }
}
