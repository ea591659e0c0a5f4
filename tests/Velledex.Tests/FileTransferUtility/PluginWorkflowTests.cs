using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Platforms;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
using Velledex.Dragon.FileTransferUtility.Plugin.DiagnosticsRegistrationInfo;
using Velledex.Dragon.FileTransferUtility.Plugin.RadarMasterDatabaseFileTransfer;
using Velledex.Dragon.FileTransferUtility.Plugin.VLMFileTransfer;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Xunit;

namespace Velledex.Tests.FileTransferUtility
{
    /// <summary>
    /// The workflows the FTU plug-ins build (040 transfer, 041 registration info, 042 VLM, 217
    /// RadarMaster), run as the workflow runner runs them, against a platform whose files are a
    /// local folder (Device below, a test double of the platform services).
    /// </summary>
    public class PluginWorkflowTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftu-plugins-" + Guid.NewGuid().ToString("N"));
        private readonly Device _device;

        public PluginWorkflowTests()
        {
            _device = new Device(Path.Combine(_folder, "device"));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string Output(string name)
        {
            return Path.Combine(_folder, "pc", name);
        }

        private Task Run(IWorkflowProvider provider, Profile profile, CancellationToken token = default(CancellationToken))
        {
            var workflow = provider.GetWorkflow(profile, _device);
            return workflow.RunAsync(new OperationContext(profile, _device, _device, token),
                new ProgressEx<ProgressResult>(p => { }));
        }

        [Fact]
        public async Task TransferCopiesFilesAndPatternMatchesThenDeletesOnlyMovedSources()
        {
            _device.Put(@"\Data\report.csv", "report");
            _device.Put(@"\Data\Logs\a.log", "a");
            _device.Put(@"\Data\Logs\b.log", "b");
            _device.Put(@"\Data\Logs\c.txt", "c");
            var profile = new Profile
            {
                Files = { new FileItem { FilePath = @"\Data\report.csv", Destination = Output("files"), TransferType = TransferType.Move } },
                Patterns = { new PatternItem { DirectoryPath = @"\Data\Logs", Pattern = "*.log", Destination = Output("logs"), TransferType = TransferType.Copy } }
            };

            await Run(new TransferWorkflowProvider(), profile);

            Assert.Equal("report", File.ReadAllText(Path.Combine(Output("files"), "report.csv")));
            Assert.Equal(new[] { "a.log", "b.log" }, Directory.GetFiles(Output("logs")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.False(_device.Has(@"\Data\report.csv"));
            Assert.True(_device.Has(@"\Data\Logs\a.log"));
        }

        [Fact]
        public async Task TransferFailuresStopTheWorkflowWithTheirMessage()
        {
            var empty = await Assert.ThrowsAsync<ApplicationException>(() => Run(new TransferWorkflowProvider(), new Profile()));
            Assert.Equal("No files to transfer", empty.Message);

            _device.Put(@"\Data\a.csv", "a");
            _device.Put(@"\Data\b.csv", "b");
            _device.Failure = "IOException";
            var profile = new Profile
            {
                Files =
                {
                    new FileItem { FilePath = @"\Data\a.csv", Destination = Output("files"), TransferType = TransferType.Move },
                    new FileItem { FilePath = @"\Data\b.csv", Destination = Output("files"), TransferType = TransferType.Move }
                }
            };
            var failed = await Assert.ThrowsAsync<ApplicationException>(() => Run(new TransferWorkflowProvider(), profile));
            Assert.Equal("Occurred I/O exception", failed.Message);
            Assert.True(_device.Has(@"\Data\a.csv"));

            _device.Failure = "TimeoutException";
            failed = await Assert.ThrowsAsync<ApplicationException>(() => Run(new TransferWorkflowProvider(), profile));
            Assert.Equal("Occurred exception \"TimeoutException\": device failure", failed.Message);
        }

        [Fact]
        public async Task CancelledWorkflowStopsBeforeItsNextOperation()
        {
            _device.Put(@"\Data\a.csv", "a");
            var profile = new Profile { Files = { new FileItem { FilePath = @"\Data\a.csv", Destination = Output("files") } } };
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Run(new TransferWorkflowProvider(), profile, new CancellationToken(true)));
            Assert.False(Directory.Exists(Output("files")));
        }

        [Fact]
        public async Task VlmMergesExportRunsPerProductAndStationAndReplacesLogs()
        {
            const string export = @"\SDMemory\ValveLink Mobile\Export\";
            _device.Put(export + "P1~S2~x~20200115~1430.exp", "first;");
            _device.Put(export + "P1~S2~x~20200115~150005.exp", "second;");
            _device.Put(export + "P9~S1~x~20200301~0900.exp", "other;");
            _device.Put(export + "notes.exp", "skipped");
            _device.Put(@"\SDMemory\ValveLink Mobile\Log\run.txt", "new log");
            var profile = new Profile { Destination = Output("vlm") };
            var logs = profile.GetAbsoluteDestination("Log\\");
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "run.txt"), "old log");

            await Run(new VlmWorkflowProvider(), profile);

            var exports = profile.GetAbsoluteDestination("Export\\");
            // The runs are appended in the order the folder lists them.
            var merged = File.ReadAllText(Path.Combine(exports, "P1~S2~[20200115_1500].exp"));
            Assert.True(merged == "first;second;" || merged == "second;first;", merged);
            Assert.Equal("other;", File.ReadAllText(Path.Combine(exports, "P9~S1~[20200301_0900].exp")));
            Assert.Equal(2, Directory.GetFiles(exports).Length);
            Assert.Equal("new log", File.ReadAllText(Path.Combine(logs, "run.txt")));
            Assert.False(Directory.Exists(Path.Combine(exports, "Temp")));
            Assert.Empty(profile.Patterns);
            Assert.True(_device.Has(export + "notes.exp"));
        }

        [Fact]
        public async Task RegistrationInfoIsSavedAsThePlatformsXmlFile()
        {
            var profile = new Profile { Files = { new FileItem { Destination = Output("registration") } } };

            await Run(new GetRegistrationInfoWorkflowProvider(), profile);

            var saved = XmlToolkit.ConvertXmlToObject<RegistrationFile>(File.ReadAllText(Path.Combine(Output("registration"), "Trex-7.xml")));
            Assert.Equal("Trex-7", saved.SystemId);

            _device.Failure = "IOException";
            var failed = await Assert.ThrowsAsync<ApplicationException>(() => Run(new GetRegistrationInfoWorkflowProvider(), profile));
            Assert.Equal("Occurred I/O exception", failed.Message);
        }

        /// <summary>
        /// Test double of one platform and its services: device paths such as \Data\a.csv name
        /// files under a local folder. Failure, when set, makes transfers and registration fail
        /// with that exception type.
        /// </summary>
        internal sealed class Device : IPlatform, ILog, IPlatformServiceManager, IPlatformDataTransferService, IFileSystemService, IPlatformRegistrationService
        {
            private readonly string _root;

            public Device(string root)
            {
                _root = root;
            }

            public string Failure { get; set; }

            public string Id => "Trex-7";

            public string Name => "Trex 7";

            public bool IsConnected => true;

            public void Put(string devicePath, string text)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Local(devicePath)));
                File.WriteAllText(Local(devicePath), text);
            }

            public bool Has(string devicePath) => File.Exists(Local(devicePath));

            private string Local(string devicePath) => Path.Combine(_root, devicePath.Replace('\\', '/').Trim('/'));

            public Task<DataTransferServiceResult> TransferAsync(DataTransferServiceSpecifier specifier, CancellationToken cancellationToken, IProgress<TransferProgressResult> progress)
            {
                if (Failure != null)
                    return Task.FromResult(new DataTransferServiceResult { ExceptionType = Failure, ExceptionMessage = "device failure" });

                var target = Path.Combine(specifier.Destination, Path.GetFileName(Local(specifier.ContentIdentifier)));
                progress.Report(new TransferProgressResult { TransferState = DataTransferState.Transferring, PercentCompleted = 50, TransferMessage = target });
                File.Copy(Local(specifier.ContentIdentifier), target, true);
                return Task.FromResult(new DataTransferServiceResult { IsSuccessful = true, TransferId = specifier.TransferId });
            }

            public Task<IEnumerable<string>> BrowseFilesAsync(FileSystemSpecifier specifier)
            {
                var folder = Local(specifier.Path);
                var files = Directory.Exists(folder) ? Directory.GetFiles(folder, specifier.AdditionalParameter) : new string[0];
                return Task.FromResult(files.Select(f => specifier.Path.TrimEnd('\\') + "\\" + Path.GetFileName(f)));
            }

            public Task<IEnumerable<string>> BrowseDirectoryAsync(FileSystemSpecifier specifier) =>
                Task.FromResult(Enumerable.Empty<string>());

            public Task CreateDirectoryAsync(FileSystemSpecifier specifier) => Task.FromResult(0);

            public Task DeleteAsync(FileSystemSpecifier specifier)
            {
                File.Delete(Local(specifier.Path));
                return Task.FromResult(0);
            }

            public Task<PlatformRegistrationServiceResult> GenerateRegistrationFileAsync(PlatformRegistrationServiceSpecifierBase specifier, CancellationToken cancellationToken, IProgress<RegistrationProgressResult> progress)
            {
                if (Failure != null)
                    return Task.FromResult(new PlatformRegistrationServiceResult { ExceptionType = Failure });

                progress.Report(new RegistrationProgressResult { State = PlatformRegistrationServiceState.Running, PercentCompletedValue = 50 });
                var file = new RegistrationFile { SystemId = specifier.PlatformId, Software = new Software() };
                return Task.FromResult(new PlatformRegistrationServiceResult { IsSuccessful = true, RegistrationFile = file });
            }

            public IPlatformDataTransferService ResolveDataTransferService() => this;

            public IPlatformRegistrationService ResolvePlatformRegistrationService() => this;

            public IFileSystemService ResolveFileSystemService() => this;

            public IInstallService ResolvePlatformInstallService() => throw new NotSupportedException();

            public IUpdateService ResolvePlatformUpdateService() => throw new NotSupportedException();

            public IUninstallService ResolvePlatformUninstallService() => throw new NotSupportedException();

            public Task<DataTransferServiceResult> PauseTransferAsync(Task<DataTransferServiceResult> task) => throw new NotSupportedException();

            public Task<DataTransferServiceResult> ResumeTransferAsync(Task<DataTransferServiceResult> task) => throw new NotSupportedException();

            public void Debug(string format, params object[] args) { }

            public void Info(string format, params object[] args) { }

            public void Warn(string format, params object[] args) { }

            public void Error(string format, params object[] args) { }
        }
    }
}
