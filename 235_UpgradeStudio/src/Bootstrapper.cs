/*
 * Builds the application's Unity dependency-injection container at startup and picks a live or a
 * mock service graph from an application setting. The constructor first sets up logging and the
 * working directory and registers named validation rules. It then fills the container with one of
 * the two configuration methods, starts a background ping through PingService, and registers the
 * view models, navigation and settings last. Order matters throughout: many instances are built by
 * resolving services registered earlier, so each service must be registered before anything that
 * resolves it. ReadDefaults is called separately and restores a saved login into
 * DordanorConnectionInfo.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using RegistrySettings = Velledex.Dragon.Utility.Settings.RegistrySettings;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
using Velledex.InPlant.Application.Fred.DataAccessServices.ValidationRules;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.Logging.Log4Net;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.ConnectionService.Mock;
using Velledex.InPlant.Services.IPS.ConnectionService.PlatComm;
using Velledex.InPlant.Services.IPS.DdImportService;
using Velledex.InPlant.Services.IPS.DdImportService.Top;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Service;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;
using Velledex.InPlant.Services.IPS.EnrollmentService.Mock;
using Velledex.InPlant.Services.IPS.FtuAdapter;
using Velledex.InPlant.Services.IPS.Orchestrator;
using Velledex.InPlant.Services.IPS.Orchestrator.Bootstrapping;
using Velledex.InPlant.Services.IPS.OrchestratorManager;
using Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces;
using Velledex.InPlant.Services.IPS.PackageTranscriberService;
using Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface;
using UpgradeStudio.HostedProcesses;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.ViewModel;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Velledex.InPlant.Services.Platform.PlatformSecurityService.Interface;
using Velledex.InPlant.Services.Platform.PlatformSecurityService.PlatCom;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Test.Mock;
using Velledex.InPlant.Services.Platform.Upgrade;
using PlatformServiceManager.Dragon;

namespace UpgradeStudio
{
    public class Bootstrapper
    {
        /// <summary>
        /// Stays null when the constructor detects design mode and returns early, so code that can
        /// run inside the designer must not assume it exists.
        /// </summary>
        public UnityContainer Container;
        /// <summary>
        /// Field initializers run before the constructor body, so the settings object is created
        /// even in design mode, where nothing else is set up.
        /// </summary>
        private readonly ISettings _appSettings = new AppConfigSettings(Configuration.Application);
        private ILogger _logger;
        public Bootstrapper()
        {
            // When the view is hosted by the XAML designer, this returns before the logger and
            // container are created, so no services are registered and no ping is started.
            if (IsInDesignMode())
            {
                return;
            }
            _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            Container = new UnityContainer();
            _logger.Info("Bootstrapping...");
            // Sets the working directory to the application's base folder, so relative paths
            // opened later resolve against the install folder and not against the folder the
            // process was launched from.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Runs before either configuration method so the named rules are already in the
            // container when ValidationService is created with that container.
            RegisterValidationRules();
            var bootstrapSetting = _appSettings.GetValue(AppConfigKey.FredBootstrapSetting);
            // The match is exact and case-sensitive: only "mock" or "live" are accepted. Any other
            // value, including a null from a missing key, falls to default and throws, which
            // aborts startup.
            switch (bootstrapSetting)
            {
                case "mock":
                    ConfigureContainerUsingMocks();
                    break;
                case "live":
                    ConfigureContainerUsingActualImplementation();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The ping runs on a thread-pool task and the constructor does not wait for it, so an
            // exception inside it is captured by the task and does not reach the constructor.
            Task.Run(async () => { PingService.PingDordanor(Container); });
            // UI types are registered after the service graph, so view models resolved later find
            // every service they depend on.
            RegisterUiComponents();
        }

        private void ConfigureContainerUsingActualImplementation()
        {
            Container.RegisterInstance<IValidationService>(new ValidationService(Container));
            // Registers the sender as a container singleton and resolves it at once, so the single
            // instance is constructed during startup and not on first use.
            Container.RegisterType<IDordanorRequestSender, DordanorRequestSender>(new ContainerControlledLifetimeManager());
            Container.Resolve<IDordanorRequestSender>();
            Container.RegisterInstance<ITranscriberService>(new TranscriberService());
            Container.RegisterInstance<IAuthenticationService>(new IpsAuthenticationService());
            Container.RegisterInstance<IContentService>(new FileRepositoryService());

            Container.RegisterInstance<IPlatformLicenseManager>(new PlatformLicenseManager());
            // Any failure in the live registrations is caught below and rethrown as a plain
            // Exception that keeps the original message and carries the original exception as its
            // inner exception. Callers that catch a specific exception type will therefore not
            // match it.
            try
            {
                Container.RegisterInstance<IConnectionService>(new PlatformConnectionService("UpgradeStudio"));
                // The Ips wrappers take the underlying service resolved from the container, so
                // each one wraps the exact instance registered on the line above it.
                Container.RegisterInstance<IPlatformConnectionService>(new IpsConnectionService(Container.Resolve<IConnectionService>()));
                Container.RegisterInstance<IFTUAdapter>(new FTUAdapter());
                Container.RegisterInstance<IFileTransferService>(new FileTransferService(Container.Resolve<IFTUAdapter>()));
                Container.RegisterInstance<IDdImportService>(new DdImportService());
                Container.RegisterInstance<IPackageBuilder>(new IpsPackageBuilder());
                Container.RegisterInstance<IPlatformDdImportService>(new IpsDdImportService(Container.Resolve<IDdImportService>()));

                Container.RegisterInstance<IEnrollmentService>(new FileEnrollmentService(new Log4NetLogger()));
                Container.RegisterInstance<IPlatformEnrollmentService>(new IpsEnrollmentService(Container.Resolve<IEnrollmentService>()));
                Container.RegisterInstance<IPlatformServiceManager>(new DragonPlatformServiceManager("UpgradeStudio"));


                // OrchestratorManager receives the container itself, so whatever it resolves from
                // the container depends on what has been registered by the time it does so.
                Container.RegisterInstance<IOrchestratorManager>(new OrchestratorManager(new Log4NetLogger(typeof(Orchestrator)), Container));
                Container.RegisterInstance<IOrchestratorService>(new IpsOrchestratorService(Container.Resolve<IOrchestratorManager>()));
                // This has to come after DORDANOR enrollment and platform serivce manager
                var orchestratorBootstrapper = new OrchestratorBootstrapper(Container);
                orchestratorBootstrapper.RegisterTypes();
                orchestratorBootstrapper.RegisterDordanorMappings();

                //UPGRADE STUDIO BOOTSTRAP - BEGIN
                RegistrySettings registrySetting;
                Container.RegisterInstance(new UpgradeBootstrapper());
                // Bootstrap is called on the instance registered just above, because Resolve
                // returns a registered instance. The receiver it returns is the head of the
                // upgrade chain built next.
                UpgradeRequestReceiver upgradeReceiver = Container.Resolve<UpgradeBootstrapper>().Bootstrap(out registrySetting);

                // Chain: the upgrade receiver is wrapped by UpgradeServiceManager as
                // IHostProcessManager, that is passed to HostsManager, and HostsManager goes into
                // PcUpdateManager together with the orchestrator service.
                Container.RegisterInstance<IHostProcessManager>(new UpgradeServiceManager(upgradeReceiver));
                Container.RegisterInstance(new HostsManager(Container.Resolve<IHostProcessManager>()));
                Container.RegisterInstance(new PcUpdateManager(
                    Container.Resolve<IOrchestratorService>(),
                    Container.Resolve<HostsManager>()));

                //UPGRADE STUDIO BOOTSTRAP - END

                Container.RegisterInstance<IContentManager>(new ContentManager(Container.Resolve<IOrchestratorService>()),
                    new ContainerControlledLifetimeManager()); //ContainerControlledLifetimeManager is the equivalent of SingleInstance in Autofac
                Container.Resolve(typeof (IContentManager));

                // InjectionConstructor passes these exact resolved instances to
                // PlatformSupportService, so Unity does not choose a constructor or resolve the
                // arguments itself. The Resolve call below creates the singleton immediately.
                Container.RegisterType<IPlatformSupportService, PlatformSupportService>(new ContainerControlledLifetimeManager(),
                    new InjectionConstructor(Container.Resolve<IOrchestratorService>(), Container.Resolve<IPlatformConnectionService>()));
                Container.Resolve(typeof(IPlatformSupportService));

                Container.RegisterType<IPlatformSecurityService, PlatformSecurityService>(new ContainerControlledLifetimeManager());
                Container.Resolve(typeof(IPlatformSecurityService));

                Container.RegisterType<IPlatformSecurityManager, IpsPlatformSecurityManager>(new ContainerControlledLifetimeManager());
                Container.Resolve(typeof(IPlatformSecurityManager));

                // All five constructor arguments must already be registered above. Resolving them
                // here ties PlatformManager to the same singleton instances that other consumers
                // receive.
                Container.RegisterInstance<IPlatformManager>(
                    new PlatformManager(
                        Container.Resolve<IPlatformConnectionService>(),
                        Container.Resolve<IPlatformEnrollmentService>(),
                        Container.Resolve<IOrchestratorService>(),
                        Container.Resolve<IPlatformSupportService>(),
                        Container.Resolve<IContentManager>()), new ContainerControlledLifetimeManager());

                Container.Resolve(typeof (IPlatformManager));

                //need to register interface as PlatformManager so Unity returns instance resolved above.
                Container.RegisterInstance<IPlatformCollectionChangedNotifier>(Container.Resolve(
                    typeof (IPlatformManager)) as
                    IPlatformCollectionChangedNotifier);
                // The as cast yields null when the resolved PlatformManager does not implement the
                // notifier interface.
                Container.Resolve(typeof (IPlatformCollectionChangedNotifier));

                // Built from the singletons above, so the list manager shares its PlatformManager,
                // support service, content manager and orchestrator with the rest of the
                // application.
                Container.RegisterInstance<ITrexVmListManager>(
                    new TrexVmListManager(
                        Container.Resolve<IPlatformManager>(),
                        Container.Resolve<IPlatformSupportService>(),
                        Container.Resolve<IContentManager>(),
                        Container.Resolve<IOrchestratorService>()));
                Container.Resolve(typeof(ITrexVmListManager));
            }
            catch (Exception exc)
            {
                // Passing exc as the inner exception keeps the original stack trace and type
                // reachable through InnerException.
                throw new Exception(exc.Message, exc);
            }
        }
        
        /// <summary>
        /// Same shape as the live graph, with MockConnectionService and FilePlatformServiceManager
        /// in place of the platform-backed services, no upgrade bootstrap, and more types
        /// constructed by Unity through RegisterType. There is no try/catch here, so failures
        /// surface with their original exception type.
        /// </summary>
        private void ConfigureContainerUsingMocks()
        {
            Container.RegisterInstance<IValidationService>(new ValidationService(Container));
            Container.RegisterInstance<IConnectionService>(new MockConnectionService());
            Container.RegisterInstance<IPlatformConnectionService>(new IpsConnectionService(Container.Resolve<IConnectionService>()));
            Container.RegisterInstance<IDdImportService>(new DdImportService());
            Container.RegisterInstance<IPackageBuilder>(new IpsPackageBuilder());
            Container.RegisterInstance<IPlatformDdImportService>(new IpsDdImportService(Container.Resolve<IDdImportService>()));
            Container.RegisterInstance<IFTUAdapter>(new FTUAdapter());
			Container.RegisterInstance<IFileTransferService>(new FileTransferService(Container.Resolve<IFTUAdapter>())); 

            Container.RegisterInstance<IEnrollmentService>(new FileEnrollmentService(new Log4NetLogger()));
            Container.RegisterInstance<IPlatformEnrollmentService>(new IpsEnrollmentService(Container.Resolve<IEnrollmentService>()));

            // This registration is transient. The line further down registers the same mapping again
            // with a container-controlled lifetime, which makes IPlatformServiceManager a singleton.
            Container.RegisterType<IPlatformServiceManager, FilePlatformServiceManager>();

            Container.RegisterType<IDordanorRequestSender, DordanorRequestSender>(new ContainerControlledLifetimeManager());
            Container.Resolve<IDordanorRequestSender>();

            Container.RegisterInstance<ITranscriberService>(new TranscriberService());
            Container.RegisterInstance<IOrchestratorManager>(new OrchestratorManager(new Log4NetLogger(typeof(Orchestrator)), Container));
            Container.RegisterInstance<IOrchestratorService>(new IpsOrchestratorService(Container.Resolve<IOrchestratorManager>()));

            // This has to come after DORDANOR enrollment and platform serivce manager
            var orchestratorBootstrapper = new OrchestratorBootstrapper(Container);
            orchestratorBootstrapper.RegisterTypes();
            orchestratorBootstrapper.RegisterDordanorMappings();
                
            Container.RegisterInstance<IAuthenticationService>(new IpsAuthenticationService());            
            Container.RegisterInstance<IContentService>(new FileRepositoryService());
            
            Container.RegisterInstance<IPlatformLicenseManager>(new PlatformLicenseManager());

            // HostsManager is created with its parameterless constructor, so no
            // IHostProcessManager or upgrade receiver is set up on this path.
            Container.RegisterInstance(new HostsManager());
                        
            Container.RegisterInstance(new PcUpdateManager(
                Container.Resolve<IOrchestratorService>(),
                Container.Resolve<HostsManager>()));

            // Here Unity builds ContentManager itself, choosing a constructor and resolving its
            // parameters from the registrations above. The live path instead passes the
            // orchestrator service explicitly.
            Container.RegisterType<IContentManager, ContentManager>(new ContainerControlledLifetimeManager());
            Container.Resolve(typeof(IContentManager));

            Container.RegisterType<IPlatformServiceManager, FilePlatformServiceManager>(new ContainerControlledLifetimeManager());
            Container.Resolve(typeof(IContentManager));

            Container.RegisterType<IPlatformSupportService, PlatformSupportService>(new ContainerControlledLifetimeManager(),
                new InjectionConstructor(Container.Resolve<IOrchestratorService>(), Container.Resolve<IPlatformConnectionService>()));
            Container.Resolve(typeof(IPlatformSupportService));

            Container.RegisterType<IPlatformSecurityService, PlatformSecurityService>(new ContainerControlledLifetimeManager());
            Container.Resolve(typeof(IPlatformSecurityService));

            Container.RegisterType<IPlatformSecurityManager, IpsPlatformSecurityManager>(new ContainerControlledLifetimeManager());
            Container.Resolve(typeof(IPlatformSecurityManager));

            // PlatformManager is also built by Unity, which fills its constructor from the
            // registrations made so far, so those registrations must come before this Resolve.
            Container.RegisterType<IPlatformManager, PlatformManager>(new ContainerControlledLifetimeManager());
            Container.Resolve(typeof(IPlatformManager));

            //need to register interface as PlatformManager so Unity returns instance resolved above.
            Container.RegisterInstance<IPlatformCollectionChangedNotifier>(Container.Resolve(
                typeof(IPlatformManager)) as
                IPlatformCollectionChangedNotifier);
            Container.RegisterInstance<ITrexVmListManager>(
                new TrexVmListManager(
                    Container.Resolve<IPlatformManager>(),
                    Container.Resolve<IPlatformSupportService>(),
                    Container.Resolve<IContentManager>(),
                    Container.Resolve<IOrchestratorService>()));
        }

        /// <summary>
        /// View models are registered with the default transient lifetime, so each Resolve creates
        /// a fresh instance. The sign-in and the status line are shared, so the main window shows
        /// the instances MainViewModel joins; NavigationManager is shared too.
        /// </summary>
        private void RegisterUiComponents()
        {
            #region View Models
            // None of these view models is resolved here; they are created later on demand, after
            // the service registrations they need are complete.
            Container.RegisterType<MainViewModel>();
            Container.RegisterType<DdImportViewModel>();
            Container.RegisterType<PdfImportViewModel>();
            Container.RegisterType<CheckForUpgradesViewModel>();
            Container.RegisterType<ImportViewModel>();
            Container.RegisterType<ExportUpdatesViewModel>();
            Container.RegisterType<AppSettingsViewModel>();
            Container.RegisterType<AboutViewModel>();
            Container.RegisterType<PcUpdateViewModel>();
            Container.RegisterType<LoginViewModel>(new ContainerControlledLifetimeManager());
            Container.RegisterType<UpdateSplashScreenViewModel>();
            Container.RegisterType<LandingPageViewModel>();
            Container.RegisterType<MainViewStatusBarModel>(new ContainerControlledLifetimeManager());
            Container.RegisterType<SecurityViewModel>();
            Container.RegisterType<TrexListParentViewModel>();
            Container.RegisterType<TransferViewModel>();
            Container.RegisterType<ActivateViewModel>();
            Container.RegisterType<UpdateViewModel>();

            // A single NavigationManager instance is registered, so every Resolve returns the same
            // object.
            Container.RegisterInstance<INavigationManager>(new NavigationManager());

            // The settings screen lists the settings file that SettingsManager writes into the
            // roaming application data folder, when there is one.
            var settingsManager = new SettingsManager(new UpgradeStudioSettings());
            // Gives, for example, %APPDATA%\UpgradeStudio\UpgradeStudio.xml on Windows. When the
            // file is absent nothing is loaded and the manager keeps the UpgradeStudioSettings it
            // was constructed with.
            var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UpgradeStudio", "UpgradeStudio.xml");
            if (File.Exists(settingsFile))
            {
                settingsManager.LoadSettings(settingsFile);
            }

            Container.RegisterInstance<ISettingsManager>(settingsManager);
            #endregion
        }
        
        /// <summary>
        /// Each rule is registered under its own name, so several rules can share one interface
        /// type and Unity's ResolveAll returns all of them. Registering the same name again for the
        /// same interface replaces the earlier rule.
        /// </summary>
        private void RegisterValidationRules()
        {
            // Generic parameter groups the rules: one IContent rule, two IPlatform rules and three
            // IKey rules in total.
            Container.RegisterInstance<IValidationRule<IContent>>(@"ContentRule1", new ContentInstallValidationRule());
            Container.RegisterInstance<IValidationRule<IPlatform>>(@"PlatformRule1", new TrexInstallContentValidationRule());
            Container.RegisterInstance<IValidationRule<IPlatform>>(@"PlatformRule2", new TrexInstallVersionValidationRule());
            //KeyRules
            Container.RegisterInstance<IValidationRule<IKey>>(@"ActivationKeyRule1", new ActivationKeyLengthFormatValidationRule());
            Container.RegisterInstance<IValidationRule<IKey>>(@"ActivationKeyRule2", new ActivationKeyNoSpecialCharValidationRule());
            Container.RegisterInstance<IValidationRule<IKey>>(@"ActivationKeyRule3", new ActivationKeyRequiredValidationRule());
        }

        private bool IsInDesignMode()
        {
            // A freshly created DependencyObject reports the default value of the IsInDesignMode
            // attached property, which is true only when the code runs inside a designer.
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
        /// <summary>
        /// Restores the remembered login only when "remember password" is enabled. Otherwise
        /// DordanorConnectionInfo.DORDANORUser is not touched.
        /// </summary>
        public void ReadDefaults()
        {
            // Properties.Settings.Default holds the application's user settings, so this reflects
            // the user's saved choice from an earlier session.
            if (Properties.Settings.Default.RememberPassword)
            {
                // Result blocks the calling thread until the saved user has been read. A failure
                // inside the task surfaces here as an AggregateException.
                AuthenticationServiceResult savedUserResult = new IpsAuthenticationService().ReadSavedDordanorUser().Result;
       
                // Only null is treated as missing, so an empty user name still counts as saved
                // data. UserAccount itself is dereferenced without a check.
                if (savedUserResult.UserAccount.UserName != null) //data exists in registry
                {
                    // Replaces any DORDANORUser object that already exists, instead of updating it
                    // in place.
                    DordanorConnectionInfo.DORDANORUser = new UpgradeStudioUser();
                    DordanorConnectionInfo.DORDANORUser.UserName = savedUserResult.UserAccount.UserName; //username 
                    DordanorConnectionInfo.DORDANORUser.SecurePassword = savedUserResult.UserAccount.SecurePassword; //password
                }
            }
        }
    }
    
}
