/*
 * Declares a service locator for platform services: callers ask it for the data-transfer,
 * registration, install, update, uninstall or file-system service instead of building them. No
 * resolve method takes arguments, so the implementer alone decides which instance is returned.
 */
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;


namespace Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface
{
    public interface IPlatformServiceManager
    {
        IPlatformDataTransferService ResolveDataTransferService();

        IPlatformRegistrationService ResolvePlatformRegistrationService();

        IInstallService ResolvePlatformInstallService();

        IUpdateService ResolvePlatformUpdateService();

        IUninstallService ResolvePlatformUninstallService();


        IFileSystemService ResolveFileSystemService();
    }
}
