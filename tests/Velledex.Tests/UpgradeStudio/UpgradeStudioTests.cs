using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using UpgradeStudio.HostedProcesses;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.ViewModel;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.Platform.PlatformSecurityService.Interface;
using Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.InPlant.Services.IPS.FtuAdapter;
using Velledex.Tests.FileTransferUtility;
using Velledex.Tests.Orchestrator;
using Velledex.Tests.PlatformComm;
using Velledex.Tests.PlatformCommRequests;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Unity;
using Xunit;

namespace Velledex.Tests.UpgradeStudio
{
    /// <summary>
    /// Upgrade Studio's services as its Bootstrapper registers them for FredBootstrapSetting
    /// "mock": the constructor's two registration steps, its validation rules and its mock
    /// registration (ConfigureContainerUsingMocks), run as the program runs them at its start. The
    /// orchestrator fixture builds it once, over the folders of its User.config, for the
    /// orchestrator, package services and Upgrade Studio tests. The constructor itself first asks
    /// WPF whether a designer runs it (PresentationFramework, which Mono does not have).
    /// </summary>
    public sealed class MockBootstrapperFixture
    {
        public MockBootstrapperFixture()
        {
            // The PlatComm security service of the mock registration reaches the PlatformComm host's
            // broker. Outside the host it waits for the host's initialization lock, then talks to
            // the broker over shared memory, which needs a 32-bit Windows process; so this process
            // becomes the host, as in the PlatformComm host tests, unless one of them made it so
            // already. The broker is kept in static fields: it and its storage stay until the
            // runner unloads the tests' application domain.
            if (!MessageBrokerBootstrapper.PlatCommHost)
            {
                var host = new HostFixture();
                AppDomain.CurrentDomain.DomainUnload += (sender, e) => host.Dispose();
            }

            var bootstrapper = (global::UpgradeStudio.Bootstrapper)FormatterServices.GetUninitializedObject(typeof(global::UpgradeStudio.Bootstrapper));
            bootstrapper.Container = new UnityContainer();
            try
            {
                foreach (var step in new[] { "RegisterValidationRules", "ConfigureContainerUsingMocks" })
                {
                    bootstrapper.GetType().GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bootstrapper, null);
                }
            }
            catch (TargetInvocationException ex) when (ex.InnerException is FileNotFoundException && ((FileNotFoundException)ex.InnerException).FileName.StartsWith("PresentationFramework"))
            {
                // Its last step, the unit list manager, makes its list for WPF's bindings; every
                // service before it is registered.
            }

            Container = bootstrapper.Container;
        }

        public UnityContainer Container { get; }
    }

    /// <summary>
    /// Upgrade Studio's jobs, each through the call its screen's command makes, down to the
    /// services of its Bootstrapper's "mock" registration (MockConnectionService over the
    /// registration files of the orchestrator fixture's Platforms folder, the file enrollment and
    /// platform services, the DORDANOR request sender working on the local repositories), checking
    /// what the screen shows.
    /// </summary>
    [Collection("Orchestrator")]
    public class UpgradeStudioTests
    {
        private const string PlatformId = OrchestratorFixture.PlatformId;
        private const string Serial = OrchestratorFixture.Serial;
        private readonly OrchestratorFixture _fixture;
        private readonly IUnityContainer _container;

        public UpgradeStudioTests(OrchestratorFixture fixture)
        {
            _fixture = fixture;
            _fixture.Clear();
            _container = fixture.Container;
        }

        /// <summary>
        /// The unit's registration file, its applications installed on a date, as a unit
        /// registers them.
        /// </summary>
        private void Unit(params string[] applications)
        {
            var registrationFile = _fixture.Platform(applications);
            registrationFile.Software.Applications.ForEach(a => a.InstalledDate = "2024-01-05T10:00:00");
            registrationFile.SystemAttributes.DiskDrive = "1073741824";
            registrationFile.SystemAttributes.Memory = "268435456";
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(registrationFile, Path.Combine(_fixture.Folder("Platforms"), Serial + ".xml"));
        }

        private string IpsPlatformFolder => Path.Combine(_fixture.Folder("IpsContent"), Serial);

        private ServiceRequestResult Execute(string useCase, object payload = null, string platformId = null, IUserAccount user = null)
        {
            return _container.Resolve<IOrchestratorService>().ExecuteOrchestratorAsync(new ServiceRequestSpecifier
            {
                ServiceRequestId = Guid.NewGuid(),
                UseCaseWorkItem = useCase,
                PlatformId = platformId,
                UserAccount = user,
                ServiceRequestPayload = payload
            }, CancellationToken.None, new Progress<ServiceRequestProgressResult>()).Result;
        }

        private static T Completed<T>(ServiceRequestResult result)
        {
            Assert.True(result.RequestState == ServiceRequestState.Completed, Convert.ToString(result.ResultContainer));
            return (T)result.ResultContainer;
        }

        /// <summary>
        /// The DORDANOR web service's stand-in on a free port of this machine, with Dordanor.config
        /// pointing at it until disposed. Requests of a signed-in user go there; it refuses them.
        /// </summary>
        private IDisposable DordanorStandIn()
        {
            var endpoint = string.Format("http://127.0.0.1:{0}/DordanorService", MessageTransferTests.FreePort());
            var configuration = Path.Combine(_fixture.Folder("standin"), "Dordanor.config");
            Dordanor.DordanorFolders.WriteConfiguration(_fixture.Folder("standin"), "Dordanor.config",
                "DordanorServiceEndpoint", endpoint, "DordanorDefaultTimeout", "20");
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DordanorService.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            var process = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? "\"" + exe + "\" " : string.Empty) + endpoint)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    new WebClient().DownloadString(endpoint);
                    break;
                }
                catch (WebException)
                {
                    Thread.Sleep(200);
                }
            }

            var previous = Configuration.Dordanor;
            Configuration.Dordanor = configuration;
            return new StandIn(() =>
            {
                Configuration.Dordanor = previous;
                process.Kill();
                process.WaitForExit();
                process.Dispose();
            });
        }

        private sealed class StandIn : IDisposable
        {
            private readonly Action _stop;

            public StandIn(Action stop)
            {
                _stop = stop;
            }

            public void Dispose()
            {
                _stop();
            }
        }

        /// <summary>
        /// The unit list (TrexVmListManager.GetFreshTrexViewList): the platform manager's list once
        /// it has been rebuilt.
        /// </summary>
        private List<IPlatform> RefreshedPlatforms()
        {
            var platformManager = _container.Resolve<IPlatformManager>();
            var refreshed = new ManualResetEventSlim();
            ((IPlatformCollectionChangedNotifier)platformManager).PlatformsListRefreshed += platforms => refreshed.Set();
            platformManager.RefreshPlatformsAsync().Wait();
            Assert.True(refreshed.Wait(TimeSpan.FromSeconds(30)));
            return platformManager.GetPlatforms();
        }

        [Fact]
        public void LocalRepositoryContentsAreListedForTheirPlatformInTheirCategory()
        {
            _fixture.Platform("App1", "1.0");
            _fixture.Package(IpsPlatformFolder, "AppX", "2.0");
            var contentManager = _container.Resolve<IContentManager>();

            contentManager.RefreshPlatformContentsAsync().Wait();

            var content = Assert.Single(contentManager.GetContents(PlatformId), c => c.Id == "AppX");
            Assert.Equal("2.0", content.Version);
            Assert.Equal(Serial, content.TargetPlatform);
            Assert.Equal(Content.Application, content.ContentType);
        }

        [Fact]
        public void UnitListHoldsTheConnectedUnitThenTheCachedOnes()
        {
            _fixture.Platform("App1", "1.0");
            var cached = _fixture.Platform("App1", "0.9");
            cached.SystemId = cached.SystemAttributes.Name = "Trex87654321";
            cached.SystemAttributes.SerialNumber = "210187654321";
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(cached, Path.Combine(_fixture.Folder("IpsRegistrationFiles"), "210187654321.xml"));

            var platforms = RefreshedPlatforms();

            Assert.Equal(new[] { PlatformId, "Trex87654321" }, platforms.Select(p => p.Id));
            Assert.Equal(new[] { PlatformConnectionState.Connected, PlatformConnectionState.None }, platforms.Select(p => p.ConnectionState).ToArray());
            Assert.Contains(PlatformConnectionType.Live, platforms[0].AvailableConnectionTypes);
        }

        private sealed class ReportedConnections : IPlatformConnectionService
        {
            public event EventHandler<List<IPlatform>> ConnectedPlatformsListChanged;

            public Task<List<IPlatform>> GetConnectedPlatformsAsync(CancellationToken cancellationToken, IProgress<ConnectionProgressResult> progress)
            {
                return Task.FromResult(new List<IPlatform>());
            }

            public void Report(params IPlatform[] platforms)
            {
                ConnectedPlatformsListChanged(this, platforms.ToList());
            }
        }

        /// <summary>
        /// A unit that connects before the unit list was first built is kept and announced.
        /// </summary>
        [Fact]
        public void UnitConnectingBeforeTheFirstRefreshIsListedAndAnnounced()
        {
            var connections = new ReportedConnections();
            var platformManager = new PlatformManager(connections, _container.Resolve<IPlatformEnrollmentService>(), _container.Resolve<IOrchestratorService>(),
                _container.Resolve<IPlatformSupportService>(), _container.Resolve<IContentManager>());
            var announced = new List<IPlatform>();
            platformManager.ConnectedPlatformsListChanged += (connected, missing) => announced.AddRange(connected);

            connections.Report(new DragonProduct { Id = PlatformId, ConnectionState = PlatformConnectionState.Connected, AvailableConnectionTypes = new List<PlatformConnectionType> { PlatformConnectionType.Live } });

            Assert.Equal(PlatformId, Assert.Single(announced).Id);
            Assert.Equal(PlatformId, Assert.Single(platformManager.GetPlatforms()).Id);
        }

        [Fact]
        public void UnitInformationListsTheInstalledContentsAndTheUnitsLocalContents()
        {
            Unit("App1", "1.0");
            _fixture.Package(IpsPlatformFolder, "App1", "1.1");
            var platformManager = _container.Resolve<IPlatformManager>();
            _container.Resolve<IContentManager>().RefreshPlatformContentsAsync().Wait();
            RefreshedPlatforms();

            platformManager.RefreshPlatformByIdAsync(PlatformId).Wait();

            var platform = platformManager.GetPlatformById(PlatformId);
            Assert.Equal("TREX OS", platform.OsName);
            Assert.Contains(platform.InstalledContents, c => c.Id == "App1" && c.Version == "1.0");
            Assert.Contains(platform.EntitledContents, c => c.Id == "App1" && c.Version == "1.1");
        }

        /// <summary>
        /// The splash screen's check (PcUpdateViewModel through PcUpdateManager): a component the
        /// PC lacks or has at a lower version is an update, one it has at the repository's version
        /// is not. Its install goes to the platform install service as a unit's does (see the unit
        /// install below); the file install service finds a registration file by the platform id
        /// less its first four characters, which a short host name does not have.
        /// </summary>
        [Fact]
        public void PcUpdateCheckFindsTheDownloadedPcComponentToInstall()
        {
            var host = PlatformConstants.HostName;
            var pc = _fixture.Platform("PC-1", "0.9", "PC-3", "1.0");
            File.Delete(Path.Combine(_fixture.Folder("Platforms"), Serial + ".xml"));
            pc.SystemId = pc.SystemAttributes.Name = pc.SystemAttributes.SerialNumber = host;
            pc.Software.Applications.ForEach(a => a.InstalledDate = "2024-01-05T10:00:00");
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(pc, Path.Combine(_fixture.Folder("Platforms"), host + ".xml"));
            _fixture.Package(Path.Combine(_fixture.Folder("IpsContent"), host), "PC-1", "1.0");
            _fixture.Package(Path.Combine(_fixture.Folder("IpsContent"), host), "PC-2", "1.0");
            _fixture.Package(Path.Combine(_fixture.Folder("IpsContent"), host), "PC-3", "1.0");
            var pcUpdateManager = _container.Resolve<PcUpdateManager>();
            pcUpdateManager.Initialize().Wait();

            // The packages are in the local repository already: the update was started, their
            // download is what is left to install.
            Assert.Equal(UpdateStatus.UpdatingStarted, pcUpdateManager.HasPcUpdates().Result);
            Assert.Equal(new[] { "PC-1 1.0", "PC-2 1.0" }, pcUpdateManager.DownloadPcUpdates().Result.Select(c => c.Id + " " + c.Version).OrderBy(c => c));
        }

        /// <summary>
        /// Versions compare part by part: a component the PC has at "1.10" is not updated to the
        /// repository's "1.9".
        /// </summary>
        [Fact]
        public void PcUpdateCheckOffersNoLowerVersionThanInstalled()
        {
            var host = PlatformConstants.HostName;
            var pc = _fixture.Platform("PC-1", "1.10");
            File.Delete(Path.Combine(_fixture.Folder("Platforms"), Serial + ".xml"));
            pc.SystemId = pc.SystemAttributes.Name = pc.SystemAttributes.SerialNumber = host;
            pc.Software.Applications.ForEach(a => a.InstalledDate = "2024-01-05T10:00:00");
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(pc, Path.Combine(_fixture.Folder("Platforms"), host + ".xml"));
            _fixture.Package(Path.Combine(_fixture.Folder("IpsContent"), host), "PC-1", "1.9");
            var pcUpdateManager = _container.Resolve<PcUpdateManager>();
            pcUpdateManager.Initialize().Wait();

            Assert.Equal(UpdateStatus.UpdatesUnavailable, pcUpdateManager.HasPcUpdates().Result);
        }

        /// <summary>
        /// The update screen's install (UpdateViewModel): the unit's local contents go to the unit,
        /// leaving the local repository, then its information is read again and the install is
        /// registered, its registration file held for DORDANOR until the next synchronization.
        /// </summary>
        [Fact]
        public void InstallPutsTheLocalContentOnTheUnitAndRegistersIt()
        {
            Unit("APP-1", "1.0");
            var package = _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");
            var contentManager = _container.Resolve<IContentManager>();
            var platformManager = _container.Resolve<IPlatformManager>();
            contentManager.RefreshPlatformContentsAsync().Wait();
            RefreshedPlatforms();
            var contents = contentManager.GetContents(PlatformId);

            Completed<object>(Execute("EuDoPlatformInstallation", contents, PlatformId.ResolveToPlatformId()));
            platformManager.RefreshPlatformByIdAsync(PlatformId).Wait();
            var platform = platformManager.GetPlatformById(PlatformId);
            Completed<object>(Execute("EuRegisterPlatformInstall", new object[] { platform.InstalledContents, contents }, PlatformId));

            var installed = Assert.Single(platform.InstalledContents, c => c.Id == "APP-1");
            Assert.Equal("1.1", installed.Version);
            Assert.Equal(Content.Application, installed.ContentType);
            Assert.False(File.Exists(package));
            Assert.True(File.Exists(Path.Combine(_fixture.Folder("IpsRegistrationFiles"), Serial + ".xml")));
            Assert.True(File.Exists(Path.Combine(_fixture.Folder("DordanorInstallBase"), "RegistrationFiles", Serial + ".xml")));
        }

        /// <summary>
        /// The update screen's uninstall (UpdateViewModel): the content is taken off the unit, which
        /// the request returns for the screen to refresh, and the removal is held for DORDANOR
        /// until the next synchronization.
        /// </summary>
        [Fact]
        public void UninstallTakesTheContentOffTheUnit()
        {
            Unit("APP-1", "1.0", "APP-2", "1.0");
            var platformManager = _container.Resolve<IPlatformManager>();
            RefreshedPlatforms();
            platformManager.RefreshPlatformByIdAsync(PlatformId).Wait();
            var installed = platformManager.GetPlatformById(PlatformId).InstalledContents;

            var uninstalled = Completed<List<IPlatform>>(Execute("EuDoPlatformUninstallation", installed.Where(c => c.Id == "APP-1").ToList(), PlatformId));

            Assert.Equal(PlatformId, Assert.Single(uninstalled).Id);
            platformManager.RefreshPlatformByIdAsync(PlatformId).Wait();
            Assert.DoesNotContain(platformManager.GetPlatformById(PlatformId).InstalledContents, c => c.Id == "APP-1");
            Assert.Contains(platformManager.GetPlatformById(PlatformId).InstalledContents, c => c.Id == "APP-2");
            var removal = Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertXmlToObject<Velledex.InPlant.InformationModel.Platform.RegistrationInformation>(
                File.ReadAllText(Path.Combine(_fixture.Folder("DordanorInstallBase"), PlatformId + ".xml")));
            Assert.Equal(new[] { "APP-1" }, removal.Contents.Select(c => c.Id));
        }

        /// <summary>
        /// The export (ExportUpdatesViewModel): the local repository's contents and registration
        /// files, as listed, copied to the chosen folder.
        /// </summary>
        [Fact]
        public void ExportCopiesTheListedContentsAndRegistrationFiles()
        {
            _fixture.Platform("APP-1", "1.0");
            var package = _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");
            var registrationFile = _fixture.Platform("APP-1", "1.0");
            var registrationFolder = Path.Combine(_fixture.Folder("IpsRegistrationFiles"), Serial);
            Directory.CreateDirectory(registrationFolder);
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(registrationFile, Path.Combine(registrationFolder, Serial + ".xml"));
            var listed = Completed<List<IContent>>(Execute("EuCheckLocalRepo", platformId: string.Empty));
            var target = _fixture.Folder("export");

            Completed<object>(Execute("EuExportContents", new object[] { target, listed }));

            Assert.True(File.Exists(Path.Combine(target, Serial, Path.GetFileName(package))));
            Assert.True(File.Exists(Path.Combine(target, Serial, Serial + ".xml")));
            Assert.True(File.Exists(package));
        }

        /// <summary>
        /// The export of contents taken from DORDANOR (DcExportContentsFromDordanor) copies what it is
        /// given, here the listed registration file, to the chosen folder, as the export does.
        /// </summary>
        [Fact]
        public void ExportFromDordanorCopiesTheGivenRegistrationFile()
        {
            var registrationFolder = Path.Combine(_fixture.Folder("IpsRegistrationFiles"), Serial);
            Directory.CreateDirectory(registrationFolder);
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(_fixture.Platform("APP-1", "1.0"), Path.Combine(registrationFolder, Serial + ".xml"));
            var listed = Completed<List<IContent>>(Execute("EuCheckLocalRepo", platformId: string.Empty));
            var target = _fixture.Folder("export");

            Completed<object>(Execute("DcExportContentsFromDordanor", new object[] { target, listed.Where(c => c.ContentType == Content.FileDefinition).ToList() }));

            Assert.True(File.Exists(Path.Combine(target, Serial, Serial + ".xml")));
        }

        /// <summary>
        /// The import (ImportViewModel): the contents of an exported folder's platform folders and
        /// their registration files join the local repository and the content list; a folder not
        /// named by a serial number is left out.
        /// </summary>
        [Fact]
        public void ImportTakesTheContentsOfAnExportedFolder()
        {
            _fixture.Platform("APP-1", "1.0");
            var medium = _fixture.Folder("medium");
            var package = _fixture.Package(Path.Combine(medium, Serial), "APP-1", "1.1");
            _fixture.Package(Path.Combine(medium, "not a serial"), "APP-2", "1.0");
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(_fixture.Platform("APP-1", "1.0"), Path.Combine(medium, Serial, Serial + ".xml"));
            var viewModel = _container.Resolve<ImportViewModel>();
            viewModel.SourceFolder = medium;

            Assert.True(viewModel.ImportAsync().Result, viewModel.Message);

            Assert.Equal(MainResources.ImportCompleted, viewModel.Message);
            Assert.True(File.Exists(Path.Combine(IpsPlatformFolder, Path.GetFileName(package))));
            Assert.Contains(_container.Resolve<IContentManager>().GetContents(PlatformId), c => c.Id == "APP-1" && c.Version == "1.1");
            Assert.False(Directory.Exists(Path.Combine(_fixture.Folder("IpsContent"), "not a serial")));
            Assert.True(File.Exists(Path.Combine(_fixture.Folder("IpsRegistrationFiles"), Serial + ".xml")));
        }

        /// <summary>
        /// The sign-in of the main window (LoginViewModel), refused by the service.
        /// </summary>
        [Fact]
        public void SignInShowsTheServicesRefusal()
        {
            var viewModel = _container.Resolve<LoginViewModel>();
            viewModel.UserName = "field.engineer";
            viewModel.SetPasswordCommand.Execute(null);

            using (DordanorStandIn())
            {
                viewModel.SignInAsync().Wait();
            }

            Assert.Equal(MainResources.DordanorLoginInvalidCredential, viewModel.AuthenticationMessage);
            Assert.False(DordanorConnectionInfo.DORDANORUserIsLoggedIn);
        }

        /// <summary>
        /// A service message is mapped by its DORDANOR code, one at the message's start too.
        /// </summary>
        [Fact]
        public void DordanorCodeAtTheStartOfTheMessageIsMapped()
        {
            bool matched;
            Assert.Equal(MainResources.DordanorLoginInvalidCredential, ResourceMessageMapper.GetDORDANORMessage("IPS-DORDANOR:20318 Invalid credentials.", out matched));
            Assert.True(matched);
        }

        /// <summary>
        /// The start's connectivity check (PingService.PingDordanor, run by the Bootstrapper): the
        /// service is found reachable while its stand-in runs, and unreachable once it is gone.
        /// </summary>
        [Fact]
        public void PingFindsTheServiceReachable()
        {
            DordanorConnectionInfo.IsConnectedToDordanor = false;
            using (DordanorStandIn())
            {
                PingService.PingDordanor(_container);
                MessageTransferTests.WaitFor(() => DordanorConnectionInfo.IsConnectedToDordanor);
            }

            Assert.True(DordanorConnectionInfo.IsConnectedToDordanor);

            PingService.PingDordanor(_container);
            MessageTransferTests.WaitFor(() => !DordanorConnectionInfo.IsConnectedToDordanor);

            Assert.False(DordanorConnectionInfo.IsConnectedToDordanor);
            Assert.False(DordanorConnectionInfo.InternetConnection);
        }

        /// <summary>
        /// The upgrade check (CheckForUpgradesViewModel) asks DORDANOR for the updates of the cached
        /// units for the signed-in user. A unit the service refuses adds none, and the check still
        /// completes: the screen shows that no updates are available. The orchestrator announces
        /// the work items it runs, by which the orchestrator service tracks the request's
        /// progress, then that it is done.
        /// </summary>
        [Fact]
        public void CheckForUpgradesRefusedByTheServiceListsNoUpdates()
        {
            Unit("APP-1", "1.0");
            _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");
            var platforms = RefreshedPlatforms();
            _container.Resolve<IPlatformManager>().RefreshPlatformByIdAsync(PlatformId).Wait();
            var manager = _container.Resolve<IOrchestratorManager>();
            var events = new List<string>();
            Action<Guid, List<string>> started = (id, workflow) => events.Add("started " + string.Join(",", workflow));
            Action<Guid> completed = id => events.Add("completed");
            manager.OnExecuteRequestStarted += started;
            manager.OnExecuteRequestCompleted += completed;

            List<IContent> updates;
            using (DordanorStandIn())
            {
                updates = Completed<List<IContent>>(Execute("EuCheckMultiplePlatformUpdates", platforms, user: new UpgradeStudioUser { UserName = "field.engineer" }));
            }

            manager.OnExecuteRequestStarted -= started;
            manager.OnExecuteRequestCompleted -= completed;
            Assert.Empty(updates);
            Assert.Equal(new[] { "started GetCachedPlatformsRfWorkItem,CheckUpdatesWorkItem", "completed" }, events);
        }

        /// <summary>
        /// The upgrade check of one unit (EuCheckPlatformUpdate), refused by the service, completes
        /// as the check of several units does, with no updates.
        /// </summary>
        [Fact]
        public void SingleUnitUpgradeCheckRefusedByTheServiceListsNoUpdates()
        {
            Unit("APP-1", "1.0");
            _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");

            using (DordanorStandIn())
            {
                Assert.Empty(Completed<List<IContent>>(Execute("EuCheckPlatformUpdate", platformId: PlatformId, user: new UpgradeStudioUser { UserName = "field.engineer" })));
            }
        }

        /// <summary>
        /// The support information (EuGetSupportInformation) lists the local repository as its
        /// check does, and the DORDANOR query for contents (DcQueryDordanorForContents) gives the
        /// unit's updates as the platform update check does: none, refused by the service.
        /// </summary>
        [Fact]
        public void SupportInformationAndTheContentQueryGiveTheirLists()
        {
            Unit("APP-1", "1.0");
            _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");

            Assert.Contains(Completed<List<IContent>>(Execute("EuGetSupportInformation", platformId: string.Empty)), c => c.Id == "APP-1");
            using (DordanorStandIn())
            {
                Assert.Empty(Completed<List<IContent>>(Execute("DcQueryDordanorForContents", platformId: PlatformId, user: new UpgradeStudioUser { UserName = "field.engineer" })));
            }
        }

        /// <summary>
        /// An update check the orchestrator reports failed ends as an error carrying the
        /// orchestrator's exception, and its listeners hear that the request, by its id, ended so.
        /// </summary>
        [Fact]
        public void FailedUpdateChecksEndAsErrorsAnnouncedByTheirRequestsId()
        {
            var service = new IpsOrchestratorService(new RefusingManager());
            var heard = new List<string>();
            service.OnExecuteRequestCompleted += (id, state) => heard.Add(id + " " + state);

            foreach (var useCase in new[] { "DcCheckPlatformUpdateDc", "DcCheckPlatformUpdates", "DcCheckUpdatesPerPlatformId" })
            {
                var request = new ServiceRequestSpecifier { ServiceRequestId = Guid.NewGuid(), UseCaseWorkItem = useCase, PlatformId = PlatformId };
                var result = service.ExecuteOrchestratorAsync(request, CancellationToken.None, new Progress<ServiceRequestProgressResult>()).Result;

                Assert.Equal(ServiceRequestState.Error, result.RequestState);
                Assert.Equal("Refused", Assert.IsType<Exception>(result.ResultContainer).Message);
                Assert.Equal(request.ServiceRequestId + " " + ServiceRequestState.Error, heard.Last());
            }
        }

        /// <summary>
        /// An orchestrator that reports every update check failed with its exception.
        /// </summary>
        private sealed class RefusingManager : IOrchestratorManager
        {
            public event Action<Guid, List<string>> OnExecuteRequestStarted { add { } remove { } }

            public event Action<Guid> OnExecuteRequestCompleted { add { } remove { } }

            public System.Threading.Tasks.Task<OrchestratorResultBase> ExecuteAsync(OrchestratorSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
            {
                var result = specifier is CheckPlatformUpdateOrchestratorSpecifier ? (OrchestratorResultBase)new CheckPlatformUpdateOrchestratorResult() : new CheckUpdatePerPlatformIdOrchestratorResult();
                result.Status = new Velledex.InPlant.Common.Status.Status(new Exception("Refused"), Velledex.InPlant.Common.Status.StatusType.Failure, false);
                return System.Threading.Tasks.Task.FromResult(result);
            }
        }

        /// <summary>
        /// The install of contents (DcInstalContents) and the uninstall return the unit also when
        /// its registration file gives no disk or memory size.
        /// </summary>
        [Fact]
        public void InstallAndUninstallReturnAUnitThatGivesNoDiskSize()
        {
            _fixture.Platform("APP-1", "1.0", "APP-2", "1.0");
            _fixture.Package(IpsPlatformFolder, "APP-1", "1.1");
            var contentManager = _container.Resolve<IContentManager>();
            contentManager.RefreshPlatformContentsAsync().Wait();

            Assert.Equal(PlatformId, Assert.Single(Completed<List<IPlatform>>(Execute("DcInstalContents", contentManager.GetContents(PlatformId), PlatformId))).Id);
            Assert.Equal(PlatformId, Assert.Single(Completed<List<IPlatform>>(Execute("EuDoPlatformUninstallation", new List<IContent> { new DragonContent { Id = "APP-2", Version = "1.0" } }, PlatformId))).Id);
        }

        /// <summary>
        /// The upgrade check's entitlement (ContentManager.ComparePlatformEntitlementAsync) keeps
        /// one firmware variant per trimmed id: the one of the highest version.
        /// </summary>
        [Fact]
        public void UpgradeCheckKeepsTheNewestFirmwareVariant()
        {
            var firmware = new[] { "9.5", "10.1" }.Select((version, i) => (IContent)new DragonContent { Id = "FW-A-0" + i, Version = version, ContentType = Content.Firmware }).ToList();

            var result = _container.Resolve<IContentManager>().ComparePlatformEntitlementAsync(PlatformId, new List<IContent>(), firmware);

            Assert.Equal("10.1", Assert.Single(result).Version);
        }

        /// <summary>
        /// Online activation (ActivateViewModel.ActivateOnline) for the signed-in user: the service
        /// refuses it and the unit stays not activated.
        /// </summary>
        [Fact]
        public void OnlineActivationRefusedLeavesTheUnitNotActivated()
        {
            Unit("APP-1", "1.0");

            ServiceRequestResult result;
            using (DordanorStandIn())
            {
                result = Execute("EuActivatePlatform", platformId: PlatformId, user: new UpgradeStudioUser { UserName = "field.engineer" });
            }

            Assert.NotEqual(ServiceRequestState.Completed, result.RequestState);
            Assert.Contains("[IPS-DORDANOR:20318]", Convert.ToString(result.ResultContainer));
            Assert.False(_fixture.ReadPlatform().RegistrationFlag);
        }

        /// <summary>
        /// Offline activation (ActivateViewModel.ActivateDisconnected): the activation refuses a
        /// typed key that is not of a key's form, and one given for another unit. The failed key
        /// check stops the run and its reason is the result, by which the screen picks its
        /// invalid-key message; nothing is packed and the unit stays not activated.
        /// </summary>
        [Fact]
        public void OfflineActivationRefusesAKeyThatIsNotTheUnits()
        {
            Unit("APP-1", "1.0");
            // Made only to be refused: the activation key of another unit.
            var otherUnitsKey = global::Dordanor.License.Business.LicenseKey.GenerateKey(new global::Dordanor.License.Entities.LicenseParts
            {
                SerialNumber = "210187654321", AppId = "ACTIVATION", StartDate = new DateTime(2026, 1, 5), DurationDays = 365
            });

            var notAKey = Execute("EuActivatePlatformOffline", "ABCDEFGHIJKLMNOPQRSTUVWXY", Serial, new UpgradeStudioUser());
            var anotherUnits = Execute("EuActivatePlatformOffline", otherUnitsKey, Serial, new UpgradeStudioUser());

            foreach (var result in new[] { notAKey, anotherUnits })
            {
                Assert.Equal(ServiceRequestState.Error, result.RequestState);
                Assert.Contains("[IPS-DORDANOR:20323] Invalid Activation Key.", Assert.IsType<string>(result.ResultContainer));
            }

            Assert.Empty(Directory.GetFiles(_fixture.Folder("DordanorContent"), "*.cmspkg", SearchOption.AllDirectories));
            Assert.False(_fixture.ReadPlatform().RegistrationFlag);
        }

        /// <summary>
        /// The DD import (DdImportViewModel): the device's files, read for their device and
        /// packed for the unit into a folder of its own, then listed from there and moved into the
        /// unit's folder of the local repository, where the unit's contents show them as a DD.
        /// </summary>
        [Fact]
        public void DdImportPacksTheDeviceFilesForTheUnit()
        {
            Unit("APP-1", "1.0");
            var folder = Path.Combine(_fixture.Folder("dd"), "HART", "000026", "0001");
            Directory.CreateDirectory(folder);
            var files = new[] { "0102.fm8", "0102.sym" }.Select(name => Path.Combine(folder, name)).ToList();
            files.ForEach(file => File.WriteAllText(file, "description " + Path.GetFileName(file)));
            var ddImport = _container.Resolve<IPlatformDdImportService>();
            var deviceInfo = ddImport.GetDeviceInfo(files);
            Assert.Equal(new[] { "000026", "0001", "01", "02", "Acme Instruments" },
                new[] { deviceInfo.ManufacturerId, deviceInfo.DeviceType, deviceInfo.DeviceRevision, deviceInfo.DdRevision, deviceInfo.ManufacturerName });
            deviceInfo.DeviceName = "Flow meter";
            var output = Path.Combine(_fixture.Root, "_" + Guid.NewGuid());

            Assert.Equal(ServiceRequestState.Completed, ddImport.ImportDd(deviceInfo, output, new List<string> { Serial }).RequestState);

            var imported = Completed<List<IContent>>(Execute("EuCheckLocalRepo", output, string.Empty));
            var package = Assert.Single(imported);
            File.Move(package.Location, Path.Combine(Directory.CreateDirectory(IpsPlatformFolder).FullName, Path.GetFileName(package.Location)));
            var contentManager = _container.Resolve<IContentManager>();
            contentManager.RefreshPlatformContentsAsync().Wait();
            var content = Assert.Single(contentManager.GetContents(PlatformId));
            Assert.Equal("HART_000026_0001_01_02", content.Id);
            Assert.Equal("1.2", content.Version);
            Assert.Equal(Content.DD, content.ContentType);
            // The DD import's maps join the orchestrator's instead of replacing them.
            Assert.NotNull(AutoMapper.Mapper.Configuration.FindTypeMapFor<Velledex.InPlant.Common.DataTransferObjects.RegistrationFile, Velledex.InPlant.InformationModel.Platform.RegistrationInformation>());
        }

        [Fact]
        public void PdfImportPacksTheDocumentIntoTheLocalRepositoryAsAManual()
        {
            var pdf = Path.Combine(_fixture.Folder("documents"), "Guide.pdf");
            File.WriteAllText(pdf, "%PDF-1.4 guide");
            var viewModel = _container.Resolve<PdfImportViewModel>();
            viewModel.FilePath = pdf;

            viewModel.ImportCommand.Execute(null);

            Assert.Equal(MainResources.PdfImportComplete, viewModel.Message);
            var contentManager = _container.Resolve<IContentManager>();
            contentManager.RefreshPlatformContentsAsync().Wait();
            var content = Assert.Single(contentManager.GetContents(), c => c.Id == "Guide");
            Assert.Equal(Content.Manual, content.ContentType);
            Assert.Equal("Guide_" + content.Version.Replace('.', '_'), Path.GetFileNameWithoutExtension(content.Location));
        }

        /// <summary>
        /// The security screen (SecurityViewModel) sets and reads a unit's security type through
        /// the platform security manager. The request itself goes over PlatformComm to the
        /// handheld's security manager, which is not here: the unit answers as UnitSecurity.
        /// </summary>
        [Fact]
        public void SecurityTypeIsSetOnTheUnitAndReadBack()
        {
            var unit = new UnitSecurity();
            var securityManager = new IpsPlatformSecurityManager(unit);
            var securityType = TrexSecurityType.Ssl;

            Assert.True(securityManager.SetPlatformSecurityType(PlatformId, ref securityType));

            Assert.Equal(PlatformSecurityType.Ssl, unit.Types[PlatformId]);
            Assert.Equal(TrexSecurityType.Ssl, securityManager.GetPlatformSecurity(PlatformId).Result);
        }

        private sealed class UnitSecurity : IPlatformSecurityService
        {
            public Dictionary<string, PlatformSecurityType> Types { get; } = new Dictionary<string, PlatformSecurityType>();

            public GetPlatformSecurityResult GetPlatformSecurity(string platformId)
            {
                return new GetPlatformSecurityResult { PlatformId = platformId, CurrentSecurityType = Types[platformId] };
            }

            public SetPlatformSecurityResult SetPlatformSecurity(string platformId, PlatformSecurityType newPlatformSecurityType)
            {
                Types[platformId] = newPlatformSecurityType;
                return new SetPlatformSecurityResult { PlatformId = platformId, NewSecurityType = newPlatformSecurityType };
            }
        }

        /// <summary>
        /// The settings screen (AppSettingsViewModel) lists the settings file the settings manager
        /// loaded.
        /// </summary>
        [Fact]
        public void SettingsScreenListsTheSettingsFile()
        {
            var saved = new UpgradeStudioSettings();
            saved.SettingsList.Add(new Setting { Key = "ExportFolder", Value = @"D:\Exports" });
            var file = Path.Combine(_fixture.Folder("settings"), "UpgradeStudio.xml");
            Velledex.InPlant.Common.Helpers.XmlToolkit.ConvertObjectToXmlAndSaveToFile(saved, file);
            var settingsManager = (ISettingsManager)Activator.CreateInstance(typeof(AboutViewModel).Assembly.GetType("UpgradeStudio.SettingsManager"), new UpgradeStudioSettings());
            settingsManager.LoadSettings(file);

            var viewModel = new AppSettingsViewModel(settingsManager);

            var setting = Assert.Single(viewModel.AppSettingList);
            Assert.Equal(new[] { "ExportFolder", @"D:\Exports" }, new[] { setting.Key, setting.Value });
        }

        /// <summary>
        /// Without a path, the settings manager loads the settings it saved in its own folder of
        /// the roaming application data; the test puts a file found there back.
        /// </summary>
        [Fact]
        public void SettingsAreLoadedFromTheirOwnFolderWhenNoPathIsGiven()
        {
            var type = typeof(AboutViewModel).Assembly.GetType("UpgradeStudio.SettingsManager");
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UpgradeStudio", "UpgradeStudio.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var previous = File.Exists(file) ? File.ReadAllText(file) : null;
            try
            {
                var saving = (ISettingsManager)Activator.CreateInstance(type, new UpgradeStudioSettings());
                saving.WriteSetting(new Setting { Key = "ExportFolder", Value = @"D:\Exports" });
                saving.UpdateSettingsFile();

                var loaded = ((ISettingsManager)Activator.CreateInstance(type, new UpgradeStudioSettings())).LoadSettings(null);

                Assert.Equal(@"D:\Exports", Assert.Single(loaded.SettingsList).Value);
            }
            finally
            {
                if (previous == null) File.Delete(file); else File.WriteAllText(file, previous);
            }
        }

        /// <summary>
        /// The language choice (LanguagesViewModel) is kept in the user settings, where the next
        /// start (App) takes its culture from. The settings provider keeps them in the running
        /// program's user profile; the test puts the previous choice back.
        /// </summary>
        [Fact]
        public void ChosenLanguageIsKeptForTheNextStart()
        {
            var settings = global::UpgradeStudio.Properties.Settings.Default;
            var previous = settings.SavedCulture;
            var viewModel = new LanguagesViewModel();
            viewModel.SelectedLanguage = viewModel.Languages.Single(c => c.Name == "de-DE");
            try
            {
                viewModel.SaveCommand.Execute(null);
                settings.Reload();

                Assert.Equal("de-DE", settings.SavedCulture);
                Assert.Equal("de-DE", new LanguagesViewModel().SelectedLanguage.Name);
            }
            finally
            {
                settings.SavedCulture = previous;
                settings.Save();
            }
        }

        /// <summary>
        /// The number helpers give back a number too large for an int as it was given, as they do
        /// any text that is not a number.
        /// </summary>
        [Fact]
        public void NumberHelpersGiveBackANumberTooLargeAsGiven()
        {
            Assert.Equal("31", "1F".ToDecimalFromHex());
            Assert.Equal("1122334455667788", "1122334455667788".ToDecimalFromHex());
            Assert.Equal("3000000000", "3000000000".ToDecimal());
        }

        /// <summary>
        /// The transfer screen (TransferViewModel.DoRefreshOperators) offers the FTU profiles as
        /// its operators, through the FTU adapter, which makes each one's destination folder and
        /// refuses to run an operator it does not offer. Running one starts its plug-in over the
        /// PlatformComm services, whose host is not here.
        /// </summary>
        [Fact]
        public void TransferOffersTheFtuProfilesAsOperators()
        {
            var folder = Path.Combine(_fixture.Root, "ftu");
            var oldDirectory = Environment.CurrentDirectory;
            ProfilesFolder.Create(folder);
            Environment.CurrentDirectory = folder;
            try
            {
                var profile = new Profile
                {
                    ProfileUserFriendlyName = "Daily reports", ProfileGuid = Guid.NewGuid().ToString(), Destination = Path.Combine(folder, "reports"),
                    AssemblyName = "Velledex.Dragon.FileTransferUtility.Plugin.RadarMasterDatabaseFileTransfer"
                };
                ProfilesFolder.Write(folder, "Reports", profile);
                var transfer = new FileTransferService(new FTUAdapter());

                var op = Assert.Single(transfer.GetOperators());
                Assert.Equal(new[] { "Daily reports", profile.ProfileGuid, profile.Destination }, new[] { op.DisplayName, op.Id, op.Destination });
                Assert.True(Directory.Exists(profile.Destination));
                var unknown = transfer.Process(new TransferOperator { Id = Guid.NewGuid().ToString() }, "Trex-1").Result;
                Assert.False(unknown.IsSuccessful);
                Assert.Equal(Velledex.InPlant.Common.Status.StatusType.Error, unknown.StatusType);
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
                ProfilesFolder.Delete(folder);
            }
        }
    }
}
