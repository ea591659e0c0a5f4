using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Mock;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Test.Mock;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Test.Mock;
using Unity;

namespace Velledex.InPlant.Services.Platform.PlatformServiceManager.Test.Mock
{
    /// <summary>
    /// Contains configuration and logic for the dependency injection container.
    /// </summary>
    public class Bootstrapper
    {
        public IUnityContainer Container { get; set; }
        /// <summary>
        /// The container is built and filled before the constructor returns, so callers never see
        /// an empty container.
        /// </summary>
        public Bootstrapper()
        {
            Container = new UnityContainer();
            ConfigureContainer();
        }
        /// <summary>
        /// Sets up the Unity Dependency Injection container by registering the file-based mocks for:
        /// - Data transfer and registration services
        /// - Install and uninstall logic
        /// - Install and uninstall services built on that logic
        /// </summary>
        private void ConfigureContainer()
        {
            //Service provisioning
            Container.RegisterInstance<IPlatformDataTransferService>(new FilePlatformDataTransferService());
            // RegisterInstance keeps this one object, so every resolve returns the same instance
            // and any state it holds is shared.
            Container.RegisterInstance<IPlatformRegistrationService>(new FilePlatformRegistrationService());
            Container.RegisterInstance<IInstallLogic>(new FileInstallLogic());
            Container.RegisterInstance<IUninstallLogic>(new FileUninstallLogic());
            // The logic registrations above must come first, because this line resolves
            // IInstallLogic from the container while registering.
            Container.RegisterInstance<IInstallService>(new FileInstallService(Container.Resolve<IInstallLogic>()));
            // This depends on IUninstallLogic being registered earlier, and it shares that same
            // logic instance with anyone who resolves it.
            Container.RegisterInstance<IUninstallService>(new FileUninstallService(Container.Resolve<IUninstallLogic>()));
        } 
    }
}
