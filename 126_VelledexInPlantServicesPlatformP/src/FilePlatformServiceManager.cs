/*
 * Hands out platform services from a Unity container that a private Bootstrapper builds once, when
 * the manager is constructed. Each Resolve method asks that container for one interface, so
 * callers get whatever the Bootstrapper registered for it, such as the file-based mocks.
 */
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Unity;

namespace Velledex.InPlant.Services.Platform.PlatformServiceManager.Test.Mock
{
    /// <summary>
    /// Provides a file-based service for update, registration, data transfer, install, uninstall, and file system services. 
    /// </summary>
    public class FilePlatformServiceManager : IPlatformServiceManager
    {
        /// <summary>
        /// One Bootstrapper per manager, so two managers hold separate containers and separate mock
        /// instances.
        /// </summary>
        private Bootstrapper _bootstrapper;
        /// <summary>
        /// Initializes the local Unity dependency injection container instance.
        /// </summary>
        public FilePlatformServiceManager()
        {
            // The Bootstrapper constructor registers its services before returning, so the resolve
            // calls can be used right after this line.
            _bootstrapper = new Bootstrapper();
        }
        public IPlatformDataTransferService ResolveDataTransferService()
        {
            return _bootstrapper.Container.Resolve<IPlatformDataTransferService>();
        }
        public IPlatformRegistrationService ResolvePlatformRegistrationService()
        {
            return _bootstrapper.Container.Resolve<IPlatformRegistrationService>();
        }
        /// <summary>
        /// Returns the instance registered with RegisterInstance, so repeated calls on one manager
        /// share it and the install logic it was built on.
        /// </summary>
        public IInstallService ResolvePlatformInstallService()
        {
            return _bootstrapper.Container.Resolve<IInstallService>();
        }
        public IUpdateService ResolvePlatformUpdateService()
        {
            return _bootstrapper.Container.Resolve<IUpdateService>();
        }
        public IUninstallService ResolvePlatformUninstallService()
        {
            return _bootstrapper.Container.Resolve<IUninstallService>();
        }
        public IFileSystemService ResolveFileSystemService()
        {
            return _bootstrapper.Container.Resolve<IFileSystemService>();
        }
    }
}
