using System;
using System.IO;
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Velledex.Dragon.LibSystemMX.Interfaces;
using Velledex.Dragon.LibSystemMX.StandIn;
using Velledex.Dragon.Licensing;
using Velledex.Dragon.Licensing.Interface;
using Velledex.Dragon.Swappable;
using Velledex.Dragon.TOA.Bootstrapper;
using Velledex.Dragon.TOA.Implementation;
using Velledex.Dragon.TOA.Interface;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;
using Address = Velledex.Dragon.LibSystemMX.Interfaces.Module.Address;
using Constants = Velledex.Dragon.Licensing.Interface.Constants;
using OperationType = Velledex.Dragon.TOA.Interface.OperationType;

namespace ToaExample
{
    /// <summary>
    /// Builds the target operation authority from the same parts as the TOA bootstrapper, with the
    /// module bus stand-in in place of the device's module library, and asks it about the
    /// activation (there is only another device's), an application that is not core (refused on a
    /// device that is not activated), a core one whose licence has expired and a core one without
    /// a licence, and a user and device operation.
    /// </summary>
    public static class Program
    {
        private const string Serial = "A1B2C3D4E5F6";
        private const string OtherSerial = "F6E5D4C3B2A1";

        public static int Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ToaExample");
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
            string licenses = Path.Combine(root, "Licenses");
            string contents = Path.Combine(root, "Contents");

            RegistrySettings settings = new RegistrySettings(RegistrySettings.RootPath, true);
            settings.WriteValue(Constants.LicenseServiceId, Constants.LicenseStorageRegistryKeyName, SettingsValueKind.String, licenses);
            settings.WriteValue(Constants.LicenseServiceId, "ContentsFolder", SettingsValueKind.String, contents);

            // Licence keys made here only to be refused: another device's activation and an expired
            // licence of this device.
            ILicenseWriter licenseWriter = new LicenseManager(new LicenseStorage(licenses));
            AddLicense(licenseWriter, OtherSerial, Constants.ActivationAppId, DateTime.Today.AddDays(-1));
            AddLicense(licenseWriter, Serial, "TREX000456", DateTime.Today.AddDays(-400));

            // The installed applications, whether each is core, and the swappable module it needs.
            var contentRegistry = new ContentRegistryMock(settings);
            contentRegistry.AddContent(Application("TREX000123", "Camera", false));
            contentRegistry.AddContent(Application("TREX000456", "Camera", true));
            contentRegistry.AddContent(Application("TREX000789", "Camera", true));

            // The handheld: its CPU module (whose serial number is the platform id) and a camera.
            var bus = new ModuleBusStandIn();
            bus.Fit(Address.ImxCpu, new I2CSystemDataEx { ModuleId = 2, ModuleSerialNumber = Serial, DataOfProduction = "2026-01-05" });
            bus.Fit(Address.Camera, new I2CSystemDataEx { ModuleId = 6, ModuleSerialNumber = "300000000003", DataOfProduction = "2026-01-07" });

            ITargetOperationAuthority authority = Build(settings, bus, Path.Combine(root, "TempContentRegistry"));

            foreach (var targetId in new[] { "ACTIVATION", "TREX000123", "TREX000456", "TREX000789" })
            {
                var response = authority.AuthorizeTargetOperation(
                    TargetOperationFactory.CreateTargetOperation(new TargetReference(targetId), OperationType.Query), new object());
                Console.WriteLine("{0}: {1} ({2})", targetId, response.Status, response.Message);
            }
            var userDevice = authority.AuthorizeTargetOperation(new UserDeviceTargetOperation(new UserDeviceTargetReference(
                new ToaUserInfo("user1"), new ToaDeviceInfo(ToaDeviceInfoProtocol.Hart, 0x26, 0x1a, "1234")), OperationType.Read), new object());
            Console.WriteLine("user and device: {0} ({1})", userDevice.Status, userDevice.Message);
            settings.Dispose();
            return 0;
        }

        /// <summary>
        /// The TOA bootstrapper's composition, handed the module bus instead of opening the device's.
        /// </summary>
        private static ITargetOperationAuthority Build(RegistrySettings settings, ILibSystemMx bus, string tempContentRegistryFolder)
        {
            ILicenseChecking2 license = Bootstrapper2.Build();
            IDeviceActivationChecking activationManager = new DeviceActivationChecking(LogManager.Logger, license);
            var registryService = new RegistryService(new ContentRegistryMock(settings), ContentRegistryMock.Create(tempContentRegistryFolder));
            var dependencyChecking = new DependencyChecking(new BrowseService(registryService),
                new ModuleChecking(new PersonalityModulesEnumerator(bus)));
            var metadata = new ContentMetadataAccessor(settings);

            var data = new I2CSystemDataEx();
            bus.I2CGetSystemInformationExMx(Address.ImxCpu, ref data);
            string platformId = data.ModuleSerialNumber.Trim('\0');

            var platformAuthority = new PlatformRuntimeAuthority(platformId, new AuthorizationMockForBootstrapper(),
                activationManager, dependencyChecking, license, metadata);
            return new TargetOperationAuthority(platformAuthority, new UserDeviceAuthority());
        }

        private static void AddLicense(ILicenseWriter licenseWriter, string serial, string appId, DateTime start)
        {
            string key = LicenseKey.GenerateKey(new LicenseParts { SerialNumber = serial, AppId = appId, StartDate = start, DurationDays = 30 });
            licenseWriter.AddLicense(new License { Id = key, SerialNumber = serial, AppId = appId });
        }

        private static Content Application(string id, string module, bool isCore)
        {
            return new ApplicationContent
            {
                Id = id,
                Manifest = new ContentManifest
                {
                    Id = id,
                    Name = id,
                    Version = new ContentVersion(1, 0, 0, 0),
                    Dependency = new[] { new ContentDependency(module, module, ContentDependencyType.Module) },
                    Details = new[] { new ContentDetail { Key = "IsCore", Value = isCore ? "true" : "false" } }
                }
            };
        }
    }
}
