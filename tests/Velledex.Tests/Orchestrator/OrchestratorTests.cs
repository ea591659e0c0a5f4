using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.Orchestrator;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Xunit;
using ContentType = Velledex.InPlant.Common.DataTransferObjects.Types.ContentType;

namespace Velledex.Tests.Orchestrator
{
    /// <summary>
    /// Orchestrator requests run through OrchestratorManager.ExecuteAsync, the manager of Upgrade
    /// Studio's Bootstrapper's "mock" registration.
    /// </summary>
    [Collection("Orchestrator")]
    public class OrchestratorTests
    {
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
        public void AnvaGeneralContentWithoutDetailsStillMaps()
        {
            var content = new Content { Id = "ANVA-1", Name = "ANVA-1", Version = "1.0", ContentType = ContentType.AnvaGeneral2, ContentDetails = new Data[0] };

            Assert.Equal("ANVA-1", new List<Content> { content }.MapContentsToContentIms().Single().Id);
            content.ContentDetails = null;
            Assert.Equal("ANVA-1", OrchestratorMapper.MapContentToRegistrationInformation(Serial, content).Contents.Single().Id);
        }
    }
}
