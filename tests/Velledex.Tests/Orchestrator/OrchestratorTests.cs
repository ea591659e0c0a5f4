using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.Orchestrator;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Xunit;
using ContentType = Velledex.InPlant.Common.DataTransferObjects.Types.ContentType;

namespace Velledex.Tests.Orchestrator
{
    /// <summary>
    /// Each orchestrator operation, run through OrchestratorManager.ExecuteAsync with the
    /// program's registrations.
    /// </summary>
    [Collection("Orchestrator")]
    public class OrchestratorTests
    {
        private const string PlatformId = OrchestratorFixture.PlatformId;
        private const string Serial = OrchestratorFixture.Serial;
        private readonly OrchestratorFixture _fixture;

        public OrchestratorTests(OrchestratorFixture fixture)
        {
            _fixture = fixture;
            _fixture.Clear();
        }

        private string IpsPlatformFolder => Path.Combine(_fixture.Folder("IpsContent"), Serial);

        private static void Succeeded(InPlant.Services.IPS.Orchestrator.Interfaces.OrchestratorResultBase result)
        {
            Assert.True(result.Status.IsSuccessful, result.Status.StatusData?.ToString());
        }

        private Content Content(string id, string version, string location = null)
        {
            return new Content { Id = id, Name = id, Version = version, Location = location, ContentType = ContentType.Application, TargetedPlatformId = Serial };
        }

        [Fact]
        public void CheckPlatformUpdateListsTheNewerContentsOfTheRepository()
        {
            _fixture.Platform("APP-1", "1.0", "APP-3", "2.0");
            _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");
            _fixture.Package(IpsPlatformFolder, "APP-3", "1.0");

            var events = new List<string>();
            Action<Guid, List<string>> started = (id, workflow) => events.Add("started " + string.Join(",", workflow));
            Action<Guid> completed = id => events.Add("completed");
            _fixture.Manager.OnExecuteRequestStarted += started;
            _fixture.Manager.OnExecuteRequestCompleted += completed;

            var result = _fixture.Execute<CheckPlatformUpdateOrchestratorResult>(new CheckPlatformUpdateOrchestratorSpecifier { PlatformId = PlatformId });
            _fixture.Manager.OnExecuteRequestStarted -= started;
            _fixture.Manager.OnExecuteRequestCompleted -= completed;

            Succeeded(result);
            Assert.Equal(new[] { "APP-1" }, result.Contents.Select(c => c.Id));
            Assert.Equal(new[] { "started GetPlatformRegistrationFileWorkItem,CheckUpdatesWorkItem", "completed" }, events);
        }

        [Fact]
        public void ACancelledRequestReportsTheCancellationAndHasNoResult()
        {
            var reports = new List<OrchestratorProgressInfo>();
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();

            var result = _fixture.Manager.ExecuteAsync(new ViewLocalContentsOrchestratorSpecifier { PlatformId = Serial }, null, cancelled.Token, new Reports(reports)).Result;

            Assert.Null(result);
            Assert.Equal(OrchestratorWorkItemState.Cancelled, reports.Single().WorkItemState);
            Assert.Equal(OrchestratorState.Errored, reports.Single().OrchestratorState);
        }

        private sealed class Reports : IProgress<OrchestratorProgressInfo>
        {
            private readonly List<OrchestratorProgressInfo> _reports;

            public Reports(List<OrchestratorProgressInfo> reports)
            {
                _reports = reports;
            }

            public void Report(OrchestratorProgressInfo value)
            {
                _reports.Add(value);
            }
        }

        [Fact]
        public void CheckPcComponentUpdateListsWhatThePcLacks()
        {
            var pc = _fixture.Platform("PC-1", "1.0", "PC-3", "1.0");
            File.Delete(Path.Combine(_fixture.Folder("Platforms"), Serial + ".xml"));
            pc.SystemId = pc.SystemAttributes.Name = pc.SystemAttributes.SerialNumber = "PC";
            pc.ConvertObjectToXmlAndSaveToFile(Path.Combine(_fixture.Folder("Platforms"), "PC.xml"));
            var repository = Path.Combine(_fixture.Folder("IpsContent"), "PC");
            _fixture.Package(repository, "PC-1", "1.1");
            _fixture.Package(repository, "PC-2", "1.0");
            _fixture.Package(repository, "PC-3", "1.0");

            var result = _fixture.Execute<CheckPcComponentUpdateOrchestratorResult>(new CheckPcComponentUpdateOrchestratorSpecifier { PlatformId = "PC" });

            Succeeded(result);
            Assert.Equal(new[] { "PC-1", "PC-2" }, result.Contents.Select(c => c.Id).OrderBy(i => i));
        }

        [Fact]
        public void ViewLocalContentsListsThePackagesAndRegistrationFilesOfThePlatform()
        {
            var package = _fixture.Package(IpsPlatformFolder, "APP-1", "1.0");
            _fixture.Platform("APP-1", "0.9").ConvertObjectToXmlAndSaveToFile(Path.Combine(_fixture.Folder("IpsRegistrationFiles"), Serial + ".xml"));

            var result = _fixture.Execute<ViewLocalContentsOrchestratorResult>(new ViewLocalContentsOrchestratorSpecifier { PlatformId = Serial });

            Succeeded(result);
            Assert.Equal(package, result.Contents.Single().Location);
            Assert.Equal(Serial, result.Contents.Single().TargetedPlatformId);
            Assert.Equal(new[] { Serial }, result.RegistrationFiles.Select(rf => rf.SystemAttributes.SerialNumber));
        }

        [Fact]
        public void GetPlatformUpdateMovesTheDownloadedPackageIntoTheIpsRepository()
        {
            var package = _fixture.Package(Path.Combine(_fixture.Folder("DordanorContent"), Serial), "APP-1", "1.1");

            var result = _fixture.Execute<GetPlatformUpdateOrchestratorResult>(new GetPlatformUpdateOrchestratorSpecifier
            {
                PlatformId = Serial,
                Content = Content("APP-1", "1.1", package)
            });

            Succeeded(result);
            var stored = Path.Combine(IpsPlatformFolder, Path.GetFileName(package));
            Assert.Equal(stored, result.Contents.Single().Location);
            Assert.True(File.Exists(stored));
        }

        [Fact]
        public void PlatformInstallationRegistersTheInstalledContentOnThePlatform()
        {
            _fixture.Platform("APP-1", "1.0");
            var package = _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");

            var result = _fixture.Execute<DoPlatformInstallationOrchestratorResult>(new DoPlatformInstallationOrchestratorSpecifier
            {
                PlatformId = PlatformId,
                Contents = new[] { Content("APP-1", "1.1", package) }
            });

            Succeeded(result);
            Assert.Equal("1.1", _fixture.ReadPlatform().Software.Applications.Single(a => a.Id == "APP-1").Version);
            Assert.False(File.Exists(package));
        }

        [Fact]
        public void PlatformUninstallationRemovesTheContentFromThePlatform()
        {
            _fixture.Platform("APP-1", "1.0", "APP-2", "1.0");
            var removed = Content("APP-1", "1.0");
            removed.ContentStatus = ContentStatus.Installed;

            var result = _fixture.Execute<DoPlatformUninstallationOrchestratorResult>(new DoPlatformUninstallationOrchestratorSpecifier
            {
                PlatformId = PlatformId,
                ContentIds = new[] { "APP-1" },
                Contents = new[] { removed }
            });

            Succeeded(result);
            Assert.Equal(ContentStatus.Removed, removed.ContentStatus);
            Assert.Equal(new[] { "APP-2" }, _fixture.ReadPlatform().Software.Applications.Select(a => a.Id));
            Assert.Equal(new[] { "APP-2" }, result.RegistrationFile.Software.Applications.Select(a => a.Id));
        }

        [Fact]
        public void PlatformRegistrationSubmitsTheRegistrationFile()
        {
            _fixture.Platform("APP-1", "1.0");

            var result = _fixture.Execute<DoPlatformRegistrationOrchestratorResult>(new DoPlatformRegistrationOrchestratorSpecifier
            {
                PlatformId = PlatformId,
                Contents = new Content[0]
            });

            Succeeded(result);
            Assert.True(File.Exists(Path.Combine(_fixture.Folder("IpsRegistrationFiles"), Serial + ".xml")));
            // Submitted: held for DORDANOR until the next synchronization.
            Assert.True(File.Exists(Path.Combine(_fixture.Folder("DordanorInstallBase"), "RegistrationFiles", Serial + ".xml")));
        }

        [Fact]
        public void AFailedWorkItemStopsTheRunAndItsStatusIsTheResult()
        {
            _fixture.Platform("APP-1", "1.0");
            var key = LicenseKey.GenerateKey(new LicenseParts
            {
                SerialNumber = "210187654321", AppId = Helper.ActivationDefaultAppId, StartDate = new DateTime(2026, 1, 5), DurationDays = 365
            });

            var result = _fixture.Execute<ActivatePlatformOfflineOrchestratorResult>(new ActivatePlatformOfflineOrchestratorSpecifier { PlatformId = Serial, ActivationKey = key });

            Assert.False(result.Status.IsSuccessful);
            Assert.Contains("[IPS-DORDANOR:20323]", result.Status.StatusData.ToString());
            Assert.Null(result.RegistrationFile);
            Assert.Contains("Failed: GeneratePlatformActivationKeyOffline - ActivatePlatformOffline", _fixture.Log.Entries[2]);
            Assert.DoesNotContain(_fixture.Log.Entries, entry => entry.StartsWith("Executing: DownloadContent"));
            Assert.False(_fixture.ReadPlatform().RegistrationFlag);
        }
    }
}
