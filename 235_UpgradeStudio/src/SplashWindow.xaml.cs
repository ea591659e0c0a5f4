using System.ComponentModel;
using System.Windows;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio
{
    /// <summary>
    /// The start window (StartupUri): shows the PC update check, then opens the main window.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }

        private void SplashWindow_OnClosing(object sender, CancelEventArgs e)
        {
            var viewModel = DataContext as UpdateSplashScreenViewModel;
            if (viewModel != null)
            {
                viewModel.WindowClosing.Execute(e);
            }
        }
    }
}
