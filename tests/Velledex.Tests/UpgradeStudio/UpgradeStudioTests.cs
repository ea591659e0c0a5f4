using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;
using Velledex.Tests.Orchestrator;
using Unity;
using Xunit;

namespace Velledex.Tests.UpgradeStudio
{
    /// <summary>
    /// Upgrade Studio's jobs through the services its screens call, over the orchestrator as its
    /// mock bootstrap joins it (the orchestrator fixture's container).
    /// </summary>
    [Collection("Orchestrator")]
    public class UpgradeStudioTests
    {
        private readonly OrchestratorFixture _fixture;
        private readonly IpsOrchestratorService _orchestratorService;

        public UpgradeStudioTests(OrchestratorFixture fixture)
        {
            _fixture = fixture;
            _fixture.Clear();
            _orchestratorService = new IpsOrchestratorService(_fixture.Manager);
        }

        private PlatformManager NewPlatformManager(IContentManager contentManager)
        {
            var connection = new IpsConnectionService(_fixture.Container.Resolve<IConnectionService>());
            var enrollment = new IpsEnrollmentService(_fixture.Container.Resolve<IEnrollmentService>());
            return new PlatformManager(connection, enrollment, _orchestratorService,
                new PlatformSupportService(_orchestratorService, connection), contentManager);
        }

        [Fact]
        public void LocalRepositoryContentsAreListedForTheirPlatform()
        {
            _fixture.Platform("App1", "1.0");
            _fixture.Package(Path.Combine(_fixture.Folder("IpsContent"), OrchestratorFixture.Serial), "AppX", "2.0");
            var contentManager = new ContentManager(_orchestratorService);

            contentManager.RefreshPlatformContentsAsync().Wait();

            var contents = contentManager.GetContents(OrchestratorFixture.PlatformId);
            var content = Assert.Single(contents, c => c.Id == "AppX");
            Assert.Equal("2.0", content.Version);
            Assert.Equal(OrchestratorFixture.Serial, content.TargetPlatform);
        }

        [Fact]
        public void ConnectedMockPlatformIsLiveOverUsb()
        {
            _fixture.Platform("App1", "1.0");
            var connection = new IpsConnectionService(_fixture.Container.Resolve<IConnectionService>());

            var platforms = connection.GetConnectedPlatformsAsync(CancellationToken.None, null).Result;

            var platform = Assert.Single(platforms);
            Assert.Equal(OrchestratorFixture.PlatformId, platform.Id);
            Assert.Equal(PlatformConnectionState.Connected, platform.ConnectionState);
            Assert.Contains(PlatformConnectionType.Live, platform.AvailableConnectionTypes);
        }

    }
}
