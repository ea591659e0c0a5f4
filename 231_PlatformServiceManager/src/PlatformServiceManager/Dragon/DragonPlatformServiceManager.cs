/*
 * Creates each platform service for one application id on first request and then returns the
 * cached instance. Each service reaches the platform under an application name made of a fixed
 * prefix followed by that id. The registration, install, update and uninstall resolvers all share
 * one service adapter. That adapter sends upgrade requests to the local platform and reuses the
 * data transfer adapter. Disposing releases only the data transfer adapter.
 */
using System;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Velledex.InPlant.Services.Platform.Upgrade;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.PlatComm;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.LargeDataTransfer;

namespace PlatformServiceManager.Dragon
{
    public class DragonPlatformServiceManager : IPlatformServiceManager, IPlatformResolverServices, IDisposable
    {
        /// <summary>
        /// Each prefix is joined directly to _appId, so an id of "X" gives application names
        /// "UpgradeX", "LDTX" and "FileSystemX".
        /// </summary>
        private const string ConsumerApp = "Consumer";
        private const string UpgradeApp = "Upgrade";
        private const string LdtApp = "LDT";
        private const string FileSystemApp = "FileSystem";

        private readonly string _appId;
        private DragonDataTransferAdapter _largeDataTransferAdapter;
        private IFileSystemService _fileSystemService;
        private DragonServiceAdapter _dragonServiceAdapter;
        private readonly Object _initLock = new Object();

        public DragonPlatformServiceManager(string appId)
        {
            _appId = appId;
        }

        public IPlatformDataTransferService ResolveDataTransferService()
        {
            // Built on the first call and returned unchanged on later calls; the shared service
            // adapter also receives this instance.
            if (_largeDataTransferAdapter == null)
            {
                _largeDataTransferAdapter =
                    new DragonDataTransferAdapter(LdtApp + this._appId);
            }
            return _largeDataTransferAdapter;
        }

        public IPlatformRegistrationService ResolvePlatformRegistrationService()
        {
            // The four platform resolvers return the same object, so that object serves as
            // registration, install, update and uninstall service together.
            return ResolveDragonServiceAdapter();
        }

        public IInstallService ResolvePlatformInstallService()
        {
            return ResolveDragonServiceAdapter();
        }

        public IUpdateService ResolvePlatformUpdateService()
        {
            return ResolveDragonServiceAdapter();
        }

        public IUninstallService ResolvePlatformUninstallService()
        {
            return ResolveDragonServiceAdapter();
        }

        public IFileSystemService ResolveFileSystemService()
        {
            if (_fileSystemService == null)
            {
                // The file system service sends its requests through a sender named with the
                // FileSystem prefix.
                var source = new FileSystemRequestSender(FileSystemApp + this._appId);
                this._fileSystemService = new FileSystemService(source);
            }
            return _fileSystemService;
        }

        private DragonServiceAdapter ResolveDragonServiceAdapter()
        {
            try
            {
                // The lock lets only one caller create the adapter, so concurrent resolvers get
                // the same instance.
                lock (this._initLock)
                {
                    if (this._dragonServiceAdapter == null)
                    {
                        var upgradeEndPoint = new EndPoint(new PlatformId(PlatformManager.LocalPlatformName),
                            new ApplicationId(UpgradeApp + this._appId));
                        this._dragonServiceAdapter = new DragonServiceAdapter(
                            new UpgradeRequestSender(upgradeEndPoint),
                            ResolveDataTransferService());
                    }
                }
            }
            catch (Exception exception)
            {
                // The error is only printed. The method then returns the field, which is null if
                // construction failed, and a later call tries again.
                Console.WriteLine("Error in initialization :" + exception.Message);
            }
            return this._dragonServiceAdapter;
        }

        public string GetLocalPlatformId()
        {
            return PlatformManager.LocalPlatformName;
        }

        public void Dispose()
        {
            // The null-conditional call does nothing if the data transfer service was never
            // resolved.
            _largeDataTransferAdapter?.Dispose();
        }
    }
}
