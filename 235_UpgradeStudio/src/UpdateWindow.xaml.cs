/*
 * Code-behind for a window that supplies its own title-bar controls: dragging moves it, and
 * buttons minimize, maximize, restore and close it. The maximize and restore buttons swap
 * visibility, so after either click the button shown is the one that undoes it.
 */
using System.Windows;
using System.Windows.Input;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using System.Reflection;

namespace UpgradeStudio
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        #region members

        private ILogger _logger;

        #endregion
        
        public UpdateWindow()
        {
            InitializeComponent();
            // The logger is created for the declaring type, UpdateWindow.
            _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        private void MainWindow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove needs the left mouse button held down when called, which this
            // left-button-down handler guarantees.
            DragMove();
        }

        private void MinWinButton_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
            
        }

        private void RestoreWinButton_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
            MaxWinButton.Visibility = Visibility.Visible;
            RestoreWinButton.Visibility = Visibility.Hidden;
        }

        private void MaxWinButton_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
            MaxWinButton.Visibility = Visibility.Hidden;
            RestoreWinButton.Visibility = Visibility.Visible;
        }

        private void CloseWinButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
