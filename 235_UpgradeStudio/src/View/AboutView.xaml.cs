/*
 * Code-behind for a window whose only logic is closing itself when its close button is clicked.
 */
using System.Windows;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for AboutView.xaml.
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Window.Close ends the window, whether it was shown modally or not.
            Close();
        }
    }
}
