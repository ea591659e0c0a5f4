using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Velledex.Dragon.FileTransferUtility.App.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
using Xunit;

namespace Velledex.Tests.FileTransferUtility
{
    /// <summary>
    /// The FTU bootstrapper (039) as FTU and the FTU adapter use it: profiles found, decrypted and
    /// written back in the profiles folder (relative to the working folder on this machine, so the
    /// tests work in a temp folder), and the plug-in a profile names loaded from the working folder.
    /// </summary>
    public class BootstrapperTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftu-bootstrapper-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        private readonly string _profiles;
        private readonly Bootstrapper _bootstrapper = new Bootstrapper("FtuTests");

        public BootstrapperTests()
        {
            _profiles = ProfilesFolder.Create(_folder);
            Environment.CurrentDirectory = _folder;
        }

        public void Dispose()
        {
            _bootstrapper.Dispose();
            Environment.CurrentDirectory = _oldDirectory;
            ProfilesFolder.Delete(_folder);
        }

        private static Profile NewProfile(string name, string assemblyName = "Velledex.Dragon.FileTransferUtility.Plugin.RadarMasterDatabaseFileTransfer")
        {
            return new Profile
            {
                ProfileUserFriendlyName = name,
                ProfileGuid = Guid.NewGuid().ToString(),
                AssemblyName = assemblyName,
                Destination = "/data/ftu",
                Files = { new FileItem { FilePath = @"\SDMemory\report.csv", Destination = "reports" } },
                Patterns = { new PatternItem { DirectoryPath = @"\SDMemory\Logs", Pattern = "*.log", Destination = "/var/logs" } }
            };
        }

        [Fact]
        public void ProfilesAreDecryptedWithDestinationsMadeAbsoluteAndUpdatedByFriendlyName()
        {
            ProfilesFolder.Write(_folder, "Reports", NewProfile("Daily reports"));
            ProfilesFolder.Write(_folder, "Other", NewProfile("Other data"));
            File.WriteAllText(Path.Combine(_profiles, "Broken.ftuprofile"), "not encrypted");

            Assert.Equal(new[] { "Broken", "Other", "Reports" }, _bootstrapper.GetProfileNames().OrderBy(n => n));
            var profile = _bootstrapper.GetProfile("Reports");
            Assert.Equal("Daily reports", profile.ProfileUserFriendlyName);
            Assert.Equal(Path.Combine("/data/ftu", "reports/"), profile.Files.Single().Destination);
            Assert.Equal("/var/logs/", profile.Patterns.Single().Destination);
            Assert.Equal(new[] { "Daily reports", "Other data" }, _bootstrapper.GetProfiles().Select(p => p.ProfileUserFriendlyName).OrderBy(n => n));
            Assert.ThrowsAny<Exception>(() => _bootstrapper.GetProfile("Broken"));

            profile.Files.Single().FilePath = @"\SDMemory\new.csv";
            _bootstrapper.UpdateProfile(profile);
            Assert.Equal(@"\SDMemory\new.csv", _bootstrapper.GetProfile("Reports").Files.Single().FilePath);
            Assert.Equal(@"\SDMemory\report.csv", _bootstrapper.GetProfile("Other").Files.Single().FilePath);
        }

        [Fact]
        public async Task PluginIsLoadedFromTheAssemblyTheProfileNamesInTheWorkingFolder()
        {
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Velledex.Dragon.FileTransferUtility.*.dll"))
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            var device = new PluginWorkflowTests.Device(Path.Combine(_folder, "device"));
            device.Put(@"\SDMemory\RosemountRadarMaster\Export\tank.db", "tank");
            device.Put(@"\SDMemory\RosemountRadarMaster\Export\tank.cfg", "settings");
            var profile = NewProfile("Radar master");
            profile.Destination = Path.Combine(_folder, "radar");
            profile.Files.Clear();

            // The bootstrapper hands the loader the PlatformComm service manager, which has no
            // PlatformComm host here; the loader is given the test platform's services instead.
            var loader = Activator.CreateInstance(typeof(Bootstrapper).Assembly.GetType("Velledex.Dragon.FileTransferUtility.App.Api.Plugins.PluginLoader"), true);
            Func<Profile, WorkflowBase> load = p => (WorkflowBase)Invoke(loader, "LoadPlugin", p, device);

            var workflow = load(profile);
            Assert.Equal("Velledex.Dragon.FileTransferUtility.Plugin.RadarMasterDatabaseFileTransfer.dll", profile.AssemblyName);
            await workflow.RunAsync(new OperationContext(profile, device, device, CancellationToken.None), new ProgressEx<ProgressResult>(p => { }));
            // The whole export folder, and none of the profile's own patterns.
            Assert.Equal("tank", File.ReadAllText(Path.Combine(_folder, "radar", "tank.db")));
            Assert.Equal("settings", File.ReadAllText(Path.Combine(_folder, "radar", "tank.cfg")));
            Assert.Empty(profile.Patterns);

            Assert.Throws<ArgumentException>(() => load(NewProfile("No plug-in", "Velledex.Dragon.FileTransferUtility.App.Api")));
            Assert.Throws<FileNotFoundException>(() => load(NewProfile("Missing", "Velledex.Dragon.FileTransferUtility.Plugin.Missing")));
        }

        private static object Invoke(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
