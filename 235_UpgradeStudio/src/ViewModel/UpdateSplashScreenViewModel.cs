/*
 * Drives the splash window. Construction starts an async initialization that either waits two
 * seconds and opens the main window, when the AutoUpdateEnabled setting is false, or hosts a
 * PcUpdateView in Body and hands control to that view's model. ShowMainPage raises the shared
 * _isClosing flag before it closes the splash, so WindowClosingAction lets that close through. Any
 * other close asks for confirmation while ApplicationInfo reports busy, then ends the process.
 */
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using UpgradeStudio.View;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Velledex.InPlant.Common.Configurations;
using System.ComponentModel;

namespace UpgradeStudio.ViewModel
{
    public class UpdateSplashScreenViewModel : ViewModelBase
    {
        private UserControl _body;
        private RelayCommand<CancelEventArgs> _windowClosing;
        /// <summary>
        /// Set by ShowMainPage and never reset, so every later close of this window skips the
        /// prompt and the shutdown.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Receives the closing CancelEventArgs; setting e.Cancel in WindowClosingAction keeps the
        /// window open.
        /// </summary>
        public RelayCommand<CancelEventArgs> WindowClosing
        {
            get
            {
                return _windowClosing;
            }
            set
            {
                _windowClosing = value;
                RaisePropertyChanged(nameof(WindowClosing));
            }
        }
        readonly ILogger _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        readonly ISettings _appSettings = new AppConfigSettings(Configuration.Application);
        public UpdateSplashScreenViewModel()
        {
            WindowClosing = new RelayCommand<CancelEventArgs>(WindowClosingAction);
            // Not awaited: the constructor returns at Initialize's first await, and
            // RunInitialize's own handler deals with any failure.
            RunInitialize();
        }

        private async void RunInitialize()
        {
            try
            {
                await Initialize();
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                MessageBox.Show(ex.Message);
                // Such a failure comes before Initialize's first await, while the splash window
                // is still being built, so the main page is opened once the splash is up.
                Application.Current.Dispatcher.BeginInvoke(new Action(ShowMainPage));
            }
        }

        public async Task Initialize()
        {
            _logger.Info("Initializing Splash Window");
            
            // Upper-casing makes "false", "False" and "FALSE" all skip the update; any other value
            // goes to the update path.
            if (_appSettings.GetValue(AppConfigKey.AutoUpdateEnabled).ToUpper() == "FALSE")
            {
                await Task.Delay(2000);
                ShowMainPage();
                return;
            }

            PcUpdateView pcUpdateView = new PcUpdateView();
            
            Body = pcUpdateView;

            // If DataContext is not a PcUpdateViewModel, the as-cast gives null and the next line
            // throws, which lands in RunInitialize's handler.
            PcUpdateViewModel viewModel = pcUpdateView.DataContext as PcUpdateViewModel;
            // Awaited, so a failure inside the update model's initialization also reaches
            // RunInitialize's handler.
            await viewModel.Initialize(this, false);
        }

        public UserControl Body
        {
            get
            {
                return _body;
            }
            set
            {
                _body = value;
                RaisePropertyChanged(nameof(Body));
            }
        }
        
        public async void ShowMainPage()
        {
            // Must come before the Close calls below, since each close runs WindowClosingAction,
            // which would otherwise shut the application down.
            _isClosing = true;

            // The application shuts down only when told to (ShutdownMode in App.xaml), so closing
            // the splash, for a moment the only window, does not end it.
            WindowCollection windows = Application.Current.Windows;
            foreach (Window window in windows)
            {
                // Exact type match, so only SplashWindow instances close and subclasses would stay
                // open.
                if (window.GetType() == typeof(SplashWindow))
                {
                    window.Close();
                }
            }

            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            // Registered as ParentWindow only after Show, and then the hard cast requires
            // MainViewModel as its DataContext.
            ApplicationHandler.ParentWindow = mainWindow;
            ((MainViewModel)mainWindow.DataContext).ShowMainPage();

        }

        /// <summary>
        /// Logging or flag failures are caught so shutdown still happens; Environment.Exit(0) then
        /// ends the process with code 0.
        /// </summary>
        private void ExitTasks()
        {
            try
            {
                Console.WriteLine("Application exiting...");
                _logger.Info("Application exiting...");
                ApplicationInfo.Instance.IsBusy = false;
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }
            Application.Current.Shutdown();
            System.Environment.Exit(0);
        }
        public void WindowClosingAction(CancelEventArgs e)
        {
            if (_isClosing)
            {
                return;
            }
            try
            {

                var warningMessage = UpgradeStudio.Properties.UpgradeStudioResources.MsgBoxUnfinishedTasks;

                // When not busy, closing exits at once without asking.
                if (ApplicationInfo.Instance.IsBusy)
                {
                    WindowCollection windows = Application.Current.Windows;
                    foreach (Window window in windows)
                    {
                        // The prompt is owned by the MainWindow. If no MainWindow exists while
                        // busy, no prompt appears and the close goes ahead without ExitTasks.
                        if (window.GetType() == typeof(MainWindow))
                        {
                            Application.Current.MainWindow = window;
                            var result = MessageBox.Show(
                                Application.Current.MainWindow,
                                warningMessage,
                                UpgradeStudio.Properties.UpgradeStudioResources.MsgBoxExitUpgradeStudio,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question);

                            switch (result)
                            {
                                case MessageBoxResult.Yes:

                                    // The application is released before ExitTasks ends the
                                    // process.
                                    StartUpHandler.ReleaseApplication();
                                    ExitTasks();
                                    break;
                                case MessageBoxResult.No:
                                    // Cancelling keeps the window open and the application
                                    // running.
                                    e.Cancel = true;
                                    break;
                            }

                        }

                    }
                }
                else
                {
                    ExitTasks();
                }


            }
            catch (Exception ex)
            {
                // Logged, then rethrown unchanged to whatever invoked the command.
                _logger.Exception(ex);
                throw;
            }
        }

    }
}
