/*
 * Sets up process-wide state for the WPF application before any window opens. The static
 * constructor hooks a crash handler for the app domain, restores or records the saved culture and
 * applies it to all threads, logs the start, and initializes the dispatcher helper. OnStartup then
 * hands control to StartUpHandler. Both exception handlers log the error, show a message, and once
 * the user confirms, release the application and shut down.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using GalaSoft.MvvmLight.Threading;
using UpgradeStudio.Properties;

namespace UpgradeStudio
{
    public partial class App
    {
        /// <summary>
        /// Static so the static constructor and the static app-domain handler can use it as well as
        /// instance code.
        /// </summary>
        private static readonly ILogger _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static App()
        {
            //Get the current version
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += Application_AppDomainUnhandledException;

            // On the first run, the thread's current culture is stored, so later runs reuse that
            // saved value.
            if (string.IsNullOrEmpty(Settings.Default.SavedCulture))
            {
                Settings.Default.SavedCulture = System.Threading.Thread.CurrentThread.CurrentCulture.ToString(); ;
                Settings.Default.Save();
            }

            Settings.Default.Save();
            var culture = Settings.Default.SavedCulture;

            // CreateSpecificCulture turns a neutral name into a specific culture, for example "fr"
            // into "fr-FR".
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            // The default cultures apply to threads created later. The current thread already
            // exists, so it is set explicitly below.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ci;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;

            _logger.Info("");
            _logger.Info(
                string.Format("Starting version {0} {1} {2}", version, ci,
                    System.Globalization.CultureInfo.InstalledUICulture));

            // Must run on the UI thread, because it captures the dispatcher of the thread that
            // calls it.
            DispatcherHelper.Initialize();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            
            base.OnStartup(e);
            // Initialize is called before LaunchApplication.
            StartUpHandler.Initialize();
            StartUpHandler.LaunchApplication();
            
        }


        private void Application_DispatcherUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show(
                UpgradeStudioResources.GeneralCatchErrorMessage,
                UpgradeStudioResources.GeneralCatchErrorMessageBoxTitle, MessageBoxButton.OK,
                MessageBoxImage.Hand);
            _logger.Exception(e.Exception);
            // Marking the exception handled stops WPF from ending the process at once, so the
            // orderly shutdown below can run.
            e.Handled = true;
            
            if (messageBoxResult == MessageBoxResult.OK)
            {
                
                _logger.Info("Exiting Application.");
                // Any failure while releasing is swallowed so that Shutdown is still reached.
                try
                {
                    StartUpHandler.ReleaseApplication();
                }
                catch
                {
                }
                Current.Shutdown();
            }
        }

        private static void Application_AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception exception = (Exception) args.ExceptionObject;
            _logger.Exception(exception);
            MessageBoxResult messageBoxResult = MessageBox.Show(
                "An unhandled exception just occurred: " + exception.Message + " at " + exception.Source,
                "Upgrade Studio", MessageBoxButton.OK,
                MessageBoxImage.Hand);
            
            if (messageBoxResult == MessageBoxResult.OK)
            {
                
                _logger.Info("Exiting Application.");
                try
                {
                    StartUpHandler.ReleaseApplication();
                }
                catch
                {
                }
                Current.Shutdown();
            }
        }
    }
}
