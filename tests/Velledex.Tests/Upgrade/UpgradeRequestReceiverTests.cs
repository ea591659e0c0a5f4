using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using PlatformServiceManager.Dragon;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformUpdateService;
using Velledex.InPlant.Services.Platform.Upgrade;
using Velledex.PlatformComm.Host;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;
using Xunit;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using ContentType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;
using Data = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Data;
using InstallType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.InstallType;

namespace Velledex.Tests.Upgrade
{
    /// <summary>
    /// The PC's upgrade request receiver as UpgradeBootstrapper (146) builds it from the registry
    /// section UpdateShell reads (written here in this process's registry and in the child
    /// processes' own), with UpdateShell.exe and the assemblies beside it copied into the temp
    /// folder it runs it from, and the platform service manager (231) that sends it requests
    /// through the host's broker. The request builders read the temp folder once per process.
    /// </summary>
    public sealed class UpgradeReceiverFixture : IDisposable
    {
        private static readonly string[] Names =
            { "IncomingFolder", "TempFolder", "ContentsFolder", "AuditFolder", "UnloadFilesFolder", "OverrideMode" };

        private readonly string _registryPath = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
        private readonly string[] _values;
        private readonly RegistrySettings _settings;

        public UpgradeReceiverFixture()
        {
            Work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, true))
            {
                _values = Names.Select(name => settings.ReadValue<string>(Constants.UpgradeService.PcId, name, string.Empty)).ToArray();
                foreach (var name in Names.Take(5))
                {
                    settings.WriteValue(Constants.UpgradeService.PcId, name, SettingsValueKind.String,
                        Path.Combine(Work, name.Replace("Folder", string.Empty)) + Path.DirectorySeparatorChar);
                }

                settings.WriteValue(Constants.UpgradeService.PcId, "OverrideMode", SettingsValueKind.String, "False");
            }

            UpdateShellTests.WriteSection(Work);
            var bin = Path.GetDirectoryName(typeof(UpgradeBootstrapper).Assembly.Location);
            foreach (var file in Directory.GetFiles(bin))
            {
                File.Copy(file, Path.Combine(Work, "Temp", Path.GetFileName(file)));
            }

            // The receiver publishes its topics to the host's local enrollment receiver.
            EnrollmentBootstrapper.BuildLocalEnrollmentRequestReceiver();
            Receiver = new UpgradeBootstrapper().Bootstrap(out _settings);
            Manager = new DragonPlatformServiceManager("UpgradeTests");
        }

        public string Work { get; private set; }

        public UpgradeRequestReceiver Receiver { get; private set; }

        public DragonPlatformServiceManager Manager { get; private set; }

        public void Dispose()
        {
            Manager.Dispose();
            Receiver.Dispose();
            _settings.Dispose();
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, true))
            {
                for (var i = 0; i < Names.Length; i++)
                {
                    if (_values[i].Length == 0)
                    {
                        settings.DeleteValue(Constants.UpgradeService.PcId, Names[i]);
                    }
                    else
                    {
                        settings.WriteValue(Constants.UpgradeService.PcId, Names[i], SettingsValueKind.String, _values[i]);
                    }
                }
            }

            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _registryPath);
            Directory.Delete(Work, true);
        }
    }

    [Collection("PlatformComm host")]
    public class UpgradeRequestReceiverTests : IClassFixture<UpgradeReceiverFixture>
    {
        private readonly UpgradeReceiverFixture _fixture;
        private readonly string _platform = PlatformManager.LocalPlatformName;

        public UpgradeRequestReceiverTests(UpgradeReceiverFixture fixture)
        {
            _fixture = fixture;
        }

        private string WritePackage(string packageId, string contentId)
        {
            return new Uri(UpdateShellTests.WritePackage(_fixture.Work, packageId,
                UpdateShellTests.ToolContent(_fixture.Work, contentId, ContentType.Application, InstallType.None))).LocalPath;
        }

        private UpdateServiceResult Update(string packagePath)
        {
            return _fixture.Manager.ResolvePlatformUpdateService().UpdateAsync(
                new UpdateServiceSpecifier { PlatformId = _platform, Contents = new[] { new Content { Location = packagePath } } },
                CancellationToken.None, null).Result;
        }

        private UninstallServiceResult Uninstall(params string[] contentIds)
        {
            return _fixture.Manager.ResolvePlatformUninstallService().UninstallAsync(
                new UninstallServiceSpecifier { PlatformId = _platform, Contents = contentIds.Select(id => new Content { Id = id }).ToArray() },
                CancellationToken.None, null).Result;
        }

        [Fact]
        public void UpdateBrowseAndUninstallRequestsRunThroughUpdateShellAndAnswerWithTheRegistrationFile()
        {
            var updated = Update(new Uri(UpdateShellTests.WritePackage(_fixture.Work, "ToolPackage",
                UpdateShellTests.ToolContent(_fixture.Work, "APP-7", ContentType.Application, InstallType.None),
                UpdateShellTests.ToolContent(_fixture.Work, "KBA-7", ContentType.KBA, InstallType.None),
                UpdateShellTests.ToolContent(_fixture.Work, "OS-7", ContentType.OS, InstallType.None, new Data("FileType", "Cab")))).LocalPath);

            Assert.True(updated.IsSuccessful, updated.ExceptionMessage);
            var applications = updated.RegistrationFile.Software.Applications.OrderBy(a => a.Id).ToArray();
            Assert.Equal(new[] { "APP-7 Application", "KBA-7 KBA", "OS-7 Os" }, applications.Select(a => a.Id + " " + a.Type));
            var application = applications[0];
            Assert.Equal("3.2.0.0", application.Version);
            Assert.StartsWith(DateTime.UtcNow.ToString("yyyy-MM-dd"), application.InstalledDate);
            Assert.Equal("tool bytes", File.ReadAllText(Path.Combine(_fixture.Work, "Contents", "APP-7", "tool.exe")));

            var browsed = _fixture.Manager.ResolvePlatformRegistrationService().GenerateRegistrationFileAsync(
                new PlatformRegistrationServiceSpecifier { PlatformId = _platform }, CancellationToken.None, null).Result;
            Assert.True(browsed.IsSuccessful, browsed.ExceptionMessage);
            Assert.Equal(3, browsed.RegistrationFile.Software.Applications.Count);

            var uninstalled = Uninstall("APP-7", "KBA-7", "OS-7");
            Assert.True(uninstalled.IsSuccessful, uninstalled.ExceptionMessage);
            Assert.Empty(uninstalled.RegistrationFile.Software.Applications);
            Assert.False(Directory.Exists(Path.Combine(_fixture.Work, "Contents", "APP-7")));
            Assert.Contains("APP-7 Remove Success", File.ReadAllText(Path.Combine(_fixture.Work, "Audit", "AuditRepository.txt")));
        }

        /// <summary>
        /// A failed UpdateShell run, or a package named outside the incoming folder, comes back as
        /// a failed result carrying the receiver's exception message.
        /// </summary>
        [Fact]
        public void FailuresComeBackAsFailedResultsWithTheirMessage()
        {
            var package = WritePackage("BrokenPackage", "APP-8");
            using (var zip = ZipFile.Read(package))
            {
                zip.RemoveEntry("Contents/APP-8/tool.exe");
                zip.Save();
            }

            var updated = Update(package);
            Assert.False(updated.IsSuccessful);
            Assert.Contains("ExitCode: 2", updated.ExceptionMessage);
            Assert.False(Directory.Exists(Path.Combine(_fixture.Work, "Contents", "APP-8")));

            Assert.Contains("ExitCode: 2", Uninstall("UNKNOWN-1").ExceptionMessage);
            Assert.DoesNotContain("UNKNOWN-1", File.ReadAllText(Path.Combine(_fixture.Work, "Audit", "AuditRepository.txt")));

            using (var sender = new UpgradeRequestSender(new EndPoint(new PlatformId(_platform), new ApplicationId("UpgradeTestsSender"))))
            {
                var installed = sender.Install(UpgradeSpecifierBuilder.BuildInstall(_platform, new[] { "../Contents/APP-8" }));
                Assert.False(installed.Status.IsSuccessful);
                Assert.Contains("outside of the temporary repository", installed.ExceptionMessage);
            }
        }
    }
}
