using System;
using System.Reflection;
using System.Windows;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Unity;
using UpgradeStudio.Properties;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        #region Fields

        /// <summary>
        /// The application wide bootstrapper holding the Unity dependency injection container.
        /// </summary>
        private static Bootstrapper _bootstrapper;

        /// <summary>
        /// The logger to use for logging and tracing message throughout the application.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// The general error message if bootstrapping of the WPF application did not succeed.
        /// </summary>
        private readonly string _generalErrorMessage = UpgradeStudioResources.StartUpErrorMessage;

        /// <summary>
        /// The title of the general error message if bootstrapping of the WPF application did not succeed.
        /// </summary>
        private readonly string _messageBoxTitle = UpgradeStudioResources.StartUpErrorMessageBoxTitle;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the main view.
        /// </summary>
        /// <value>The main view.</value>  
        public MainViewModel Main
        {
            get
            {
                // Each getter asks the container on every read, so whether bindings share one
                // instance depends on how the type is registered in Bootstrapper. All getters need
                // a successful bootstrap; if construction failed on first use, _bootstrapper is
                // null and the read throws NullReferenceException.
                return _bootstrapper.Container.Resolve<MainViewModel>();
            }
        }

        /// <summary>
        /// Gets the update/splash screen view.
        /// </summary>
        /// <value>The update splash screen view.</value>  
        public UpdateSplashScreenViewModel UpdateSplashScreen
        {
            get
            {
                return _bootstrapper.Container.Resolve<UpdateSplashScreenViewModel>();
            }
        }

        /// <summary>
        /// Gets the check for upgrades view.
        /// </summary>
        /// <value>The check for upgrades view.</value>  
        public CheckForUpgradesViewModel CheckForUpgrades
        {
            get
            {
                return _bootstrapper.Container.Resolve<CheckForUpgradesViewModel>();
            }
        }

        /// <summary>
        /// Gets the DD Import view.
        /// </summary>
        /// <value>The DD Import view.</value>  
        public DdImportViewModel DdImport
        {
            get
            {
                return _bootstrapper.Container.Resolve<DdImportViewModel>();
            }
        }

        /// <summary>
        /// Gets the PDF Import view.
        /// </summary>
        /// <value>The PDF Import view.</value>  
        public PdfImportViewModel PdfImport
        {
            get
            {
                return _bootstrapper.Container.Resolve<PdfImportViewModel>();
            }
        }

        /// <summary>
        /// Gets the languages view.
        /// </summary>
        /// <value>The languages view.</value>  
        public LanguagesViewModel Languages
        {
            get
            {
                return _bootstrapper.Container.Resolve<LanguagesViewModel>();
            }
        }

        /// <summary>
        /// Gets the import view.
        /// </summary>
        /// <value>The import view.</value>  
        public ImportViewModel Import
        {
            get
            {
                return _bootstrapper.Container.Resolve<ImportViewModel>();
            }
        }

        /// <summary>
        /// Gets the Login model.
        /// </summary>
        /// <value>The Login view.</value>  
        public LoginViewModel LoginScreen
        {
            get
            {
                return _bootstrapper.Container.Resolve<LoginViewModel>();
            }
        }

        /// <summary>
        /// Gets the Export Updates model.
        /// </summary>
        /// <value>The Export Updates view.</value>  
        public ExportUpdatesViewModel ExportUpdates
        {
            get
            {
                return _bootstrapper.Container.Resolve<ExportUpdatesViewModel>();
            }
        }

        /// <summary>
        /// Gets the Check for Updates Management model.
        /// </summary>
        /// <value>The Check for Updates Management view.</value>  
        public UpdateViewModel Update
        {
            get
            {
                return _bootstrapper.Container.Resolve<UpdateViewModel>();
            }
        }

        /// <summary>
        /// Gets the Application Settings model.
        /// </summary>
        /// <value>The Application Settings view.</value>  
        public AppSettingsViewModel AppSettings
        {
            get
            {
                return _bootstrapper.Container.Resolve<AppSettingsViewModel>();
            }
        }

        /// <summary>
        /// Gets the Update Your PC model.
        /// </summary>
        /// <value>The Update Your PC view.</value>  
        public PcUpdateViewModel PcUpdate
        {
            get
            {
                return _bootstrapper.Container.Resolve<PcUpdateViewModel>();
            }
        }
        
        /// <summary>
        /// Gets the About model.
        /// </summary>
        /// <value>The About view.</value>  
        public AboutViewModel About
        {
            get
            {
                return _bootstrapper.Container.Resolve<AboutViewModel>();
            }
        }
        
        /// <summary>
        /// Gets the LandingPage view.
        /// </summary>
        /// <value>The LandingPage view.</value>  
        public LandingPageViewModel LandingPage
        {
            get
            {
                return _bootstrapper.Container.Resolve<LandingPageViewModel>();
            }
        }

        /// <summary>
        /// Gets the trexModel.
        /// </summary>
        /// <value>The trex model.</value>  
        public TrexViewModel TrexModel
        {
            get
            {
                return _bootstrapper.Container.Resolve<TrexViewModel>();
            }
        }

        /// <summary>
        /// Gets the MainViewStatusBar view.
        /// </summary>
        /// <value>The MainViewStatusBar view.</value>  
        public MainViewStatusBarModel MainViewStatusBar
        {
            get
            {
                return _bootstrapper.Container.Resolve<MainViewStatusBarModel>();
            }
        }

        /// <summary>
        /// Gets the security view.
        /// </summary>
        /// <value>The security view.</value>  
        public SecurityViewModel Security
        {
            get
            {
                return _bootstrapper.Container.Resolve<SecurityViewModel>();
            }
        }

        /// <summary>
        /// Gets the TrexListParent view.
        /// </summary>
        /// <value>The TrexListParent view.</value>  
        public TrexListParentViewModel TrexListParent
        {
            get
            {
                return _bootstrapper.Container.Resolve<TrexListParentViewModel>();
            }
        }

        /// <summary>
        /// Gets the transfer view.
        /// </summary>
        /// <value>The transfer view.</value>  
        public TransferViewModel Transfer
        {
            get
            {
                return _bootstrapper.Container.Resolve<TransferViewModel>();
            }
        }

        /// <summary>
        /// Gets the activate view.
        /// </summary>
        /// <value>The activate view.</value>  
        public ActivateViewModel Activate
        {
            get
            {
                return _bootstrapper.Container.Resolve<ActivateViewModel>();
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Created before the try block so the catch can log a bootstrap failure.
            _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            try
            {
                // _bootstrapper is static yet assigned per instance, so each new locator
                // constructs a new Bootstrapper and replaces the one every locator reads.
                _bootstrapper = new Bootstrapper();
            }
            catch (Exception ex)
            {
                // Try to get a more specific error message based on the type of exception.
                bool isSpecializedErrorMessage;
                // Only the outer exception's message is mapped; inner exceptions are not looked
                // at. The out flag reports whether a specific text was found.
                var specificErrorMessage = ResourceMessageMapper.GetErrorMessage(ex.Message, out isSpecializedErrorMessage);
                if (isSpecializedErrorMessage)
                {
                    // A readonly field may still be reassigned inside the constructor. General
                    // text A and specific text B become "A B", joined by one space.
                    _generalErrorMessage = String.Format("{0} {1}", _generalErrorMessage, specificErrorMessage);
                }

                // The box is modal, so logging and shutdown wait until the user dismisses it.
                // DefaultDesktopOnly shows it on the default desktop with no owner window.
                MessageBox.Show(_generalErrorMessage, _messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.Yes, MessageBoxOptions.DefaultDesktopOnly);
                _logger.Exception(ex);
                // Shutdown does not abort this constructor; it returns normally and the locator
                // exists with _bootstrapper left as it was.
                Application.Current.Shutdown();
            }
        }

        #endregion

        /// <summary>
        /// Performs the not implemented cleanup.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
