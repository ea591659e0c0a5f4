using System;
using System.IO;
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Microsoft.Win32;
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
using Xunit;
using Constants = Velledex.Dragon.Licensing.Interface.Constants;
using OperationType = Velledex.Dragon.TOA.Interface.OperationType;

namespace Velledex.Tests.Toa
{
    /// <summary>
    /// The TOA's refusals through the parts the TOA bootstrapper joins: activation and licences
    /// from licence files (made here only to be refused: another platform's, or expired), whether
    /// an application is core from the content registry.
    /// </summary>
    public class TargetOperationAuthorityTests : IDisposable
    {
        private const string Serial = "A1B2C3D4E5F6";
        private const string OtherSerial = "F6E5D4C3B2A1";
        private readonly string _name = "TargetOperationAuthorityTests_" + Guid.NewGuid().ToString("N");
        private readonly string _root;
        private readonly RegistrySettings _settings;
        private readonly LicenseManager _licenses;

        public TargetOperationAuthorityTests()
        {
            _root = Path.Combine(Path.GetTempPath(), _name);
            _settings = new RegistrySettings(@"HKEY_CURRENT_USER\" + _name, true);
            _settings.WriteValue(Constants.LicenseServiceId, "ContentsFolder", SettingsValueKind.String, Path.Combine(_root, "Contents"));
            _licenses = new LicenseManager(new LicenseStorage(Path.Combine(_root, "Licenses")));
            var registry = new ContentRegistryMock(_settings);
            registry.AddContent(Application("TREX000123", "Camera", false));
            registry.AddContent(Application("TREX000789", "Camera", true));
        }

        public void Dispose()
        {
            _settings.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(_name, false);
            Directory.Delete(_root, true);
        }

        private static Content Application(string id, string module, bool isCore)
        {
            return new ApplicationContent
            {
                Id = id,
                Manifest = new ContentManifest
                {
                    Id = id, Name = id, Version = new ContentVersion(1, 0, 0, 0),
                    Dependency = new[] { new ContentDependency(module, module, ContentDependencyType.Module) },
                    Details = new[] { new ContentDetail { Key = "IsCore", Value = isCore ? "true" : "false" } }
                }
            };
        }

        private void License(string serial, string appId, int startInDays)
        {
            string key = LicenseKey.GenerateKey(new LicenseParts { SerialNumber = serial, AppId = appId, StartDate = DateTime.Today.AddDays(startInDays), DurationDays = 30 });
            _licenses.AddLicense(new License { Id = key, SerialNumber = serial, AppId = appId });
        }

        private StatusValue Authorize(string targetId)
        {
            var bus = new ModuleBusStandIn();
            var licenseChecking = new LicenseChecking2(LogManager.Logger, _licenses);
            var registryService = new RegistryService(new ContentRegistryMock(_settings), ContentRegistryMock.Create(Path.Combine(_root, "Temp")));
            var authority = new TargetOperationAuthority(new PlatformRuntimeAuthority(Serial, new AuthorizationMockForBootstrapper(),
                new DeviceActivationChecking(LogManager.Logger, licenseChecking),
                new DependencyChecking(new BrowseService(registryService), new ModuleChecking(new PersonalityModulesEnumerator(bus))),
                licenseChecking, new ContentMetadataAccessor(_settings)), new UserDeviceAuthority());

            return authority.AuthorizeTargetOperation(new TargetOperation(new TargetReference(targetId), OperationType.Query), new object()).Status;
        }

        [Fact]
        public void ActivationTargetAsksForTheActivationLicence()
        {
            Assert.Equal(StatusValue.PlatformNotActivated, Authorize("ACTIVATION"));

            License(OtherSerial, Constants.ActivationAppId, -1);
            Assert.Equal(StatusValue.PlatformNotActivated, Authorize("ACTIVATION"));

            License(Serial, Constants.ActivationAppId, -40);
            Assert.Equal(StatusValue.PlatformNotActivated, Authorize("ACTIVATION"));
        }

        [Fact]
        public void DeviceNotActivatedRefusesNonCoreApplicationsAndCoreOnesWithoutAValidLicence()
        {
            License(Serial, "TREX000789", -40);

            Assert.Equal(StatusValue.PlatformNotActivatedAndNonCore, Authorize("TREX000123"));
            Assert.Equal(StatusValue.LicenseExpired, Authorize("TREX000789"));
        }

        [Fact]
        public void ContentDependenciesAloneAreSatisfiedWhenTheirContentsAre()
        {
            var registry = new ContentRegistryMock(_settings);
            registry.AddContent(WithDependencies(Application("TREX000456", "Camera", false)));
            registry.AddContent(WithDependencies(Application("TREX000457", "Camera", false), "TREX000456"));
            registry.AddContent(WithDependencies(Application("TREX000458", "Camera", false), "TREX000456", "TREX000123"));
            var checking = new DependencyChecking(new BrowseService(new RegistryService(new ContentRegistryMock(_settings), ContentRegistryMock.Create(Path.Combine(_root, "Temp")))),
                new ModuleChecking(new PersonalityModulesEnumerator(new ModuleBusStandIn())));

            Assert.True(checking.CheckDependencies("TREX000457"));
            // TREX000123 needs a camera module, and none is fitted.
            Assert.False(checking.CheckDependencies("TREX000458"));
        }

        private static Content WithDependencies(Content content, params string[] contentIds)
        {
            content.Manifest.Dependency = Array.ConvertAll(contentIds, id => new ContentDependency(id, id, ContentDependencyType.Content));
            return content;
        }
    }
}
