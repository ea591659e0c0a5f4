using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;
using Xunit;

namespace Velledex.Tests.Upgrade
{
    /// <summary>
    /// The PC upgrade services wired as UpdateShell's bootstrapper wires them, over folders in a
    /// temporary folder, installing packages written by the CMS writer.
    /// </summary>
    public class UpgradeServicesTests : IDisposable
    {
        private const string PcId = "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7";

        private readonly string _work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly IInstallPackageAnalysisService _analysisService;
        private readonly IUpdateService _updateService;
        private readonly IDeleteService _deleteService;
        private readonly IBrowseService _browseService;

        public UpgradeServicesTests()
        {
            var settings = new MemorySettings();
            foreach (var folder in new[] { "Incoming", "Temp", "Contents", "Audit" })
            {
                Directory.CreateDirectory(Path.Combine(_work, folder));
                settings.WriteValue(PcId, folder + "Folder", SettingsValueKind.String, Path.Combine(_work, folder) + Path.DirectorySeparatorChar);
            }
            settings.WriteValue(PcId, "OverrideMode", SettingsValueKind.Boolean, false);
            File.WriteAllText(AuditFile, string.Empty);

            var temporaryRepository = new TemporaryRepository(settings);
            var contentRepository = new ContentRepository(new ApplicationContentRepositoryPc(settings, null),
                new CommonContentRepositoryMock(), new OsContentRepositoryPc(settings));
            var unpackingService = new UnpackingService(temporaryRepository);
            var ormService = new OrmCmsService(temporaryRepository);
            var deploymentService = new DeploymentService(contentRepository, temporaryRepository);
            var registryService = new RegistryService(new ContentRegistryPc(settings), null);
            var auditService = new AuditService(new AuditRepositoryMock(settings));

            _analysisService = new InstallPackageAnalysisService(unpackingService, ormService);
            _browseService = new BrowseService(registryService);
            _deleteService = new DeleteService(deploymentService, registryService, auditService);
            _updateService = new NoBackupUriUpdateService(_browseService,
                new NoTransferUriInstallService(unpackingService, ormService, new ValidationService(temporaryRepository, settings),
                    deploymentService, registryService, auditService),
                _deleteService);
        }

        public void Dispose()
        {
            Directory.Delete(_work, true);
        }

        private string AuditFile
        {
            get { return Path.Combine(_work, "Audit", "AuditRepository.txt"); }
        }

        /// <summary>
        /// Writes a one-content package named by its package ID into the incoming folder, as the
        /// services find packages by the ID in their file name.
        /// </summary>
        private string WritePackage(string packageId, string contentId, ContentType contentType, InstallType installType)
        {
            var source = Path.Combine(_work, "source");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "tool.exe"), "tool bytes");
            var content = new Content
            {
                Id = contentId, FileName = "tool.exe", Version = "3.2", Description = "Tool", Publisher = "Maker",
                Location = Path.Combine(source, "tool.exe"), InstallType = installType, ContentDependency = new ContentDependency(),
                ContentTypeDetail = new ContentTypeDetail(contentType, new[] { new Data("CreationDate", "2024-05-01") })
            };
            var package = new CmsPackageVersion1(new[] { content }, new PackageInformation(packageId + ".zip", packageId, "5.0"));
            var fileName = new Writer().CreatePackage(package, Path.Combine(_work, "Incoming"), Path.Combine(_work, "writeTemp"));
            return Path.Combine(_work, "Incoming", fileName);
        }

        /// <summary>
        /// Updates every content of the package, as UpdateLogic does for UpdateShell's update
        /// command.
        /// </summary>
        private bool Update(string packagePath)
        {
            var uri = new Uri(packagePath).AbsoluteUri;
            var installPackage = _analysisService.GetContents(uri);
            bool restartRequired, exitRequired;
            _updateService.Update(uri, installPackage.Contents.Select(c => c.Id), out restartRequired, out exitRequired);
            return restartRequired;
        }

        [Fact]
        public void UpdateDeploysRegistersAndAuditsTheApplication()
        {
            var restartRequired = Update(WritePackage("ToolPackage", "APP-7", ContentType.Application, InstallType.None));

            Assert.True(restartRequired);
            Assert.Equal("tool bytes", File.ReadAllText(Path.Combine(_work, "Contents", "APP-7", "tool.exe")));
            var registered = _browseService.GetContents(new BrowseServiceFilterCriteriaStub()).Single();
            Assert.Equal("APP-7", registered.Id);
            Assert.Equal("3.2.0.0", registered.Manifest.Version.ToString());
            Assert.True(_browseService.GetContentInfo("APP-7").InstallationDate > DateTime.Now.AddMinutes(-1));
            Assert.Contains("APP-7 Install Success", File.ReadAllText(AuditFile));
            Assert.False(File.Exists(Path.Combine(_work, "Incoming", "ToolPackage.cmspkg")));
        }

        [Fact]
        public void UninstallRemovesTheFilesAndTheRegistrationAndAuditsIt()
        {
            Update(WritePackage("ToolPackage", "APP-7", ContentType.Application, InstallType.None));

            bool restartRequired;
            _deleteService.Delete("APP-7", out restartRequired);

            Assert.True(restartRequired);
            Assert.False(Directory.Exists(Path.Combine(_work, "Contents", "APP-7")));
            Assert.Empty(_browseService.GetContents(new BrowseServiceFilterCriteriaStub()));
            Assert.Contains("APP-7 Remove Success", File.ReadAllText(AuditFile));
        }

        [Fact]
        public void UninstallOfAnUnknownIdIsRefusedBeforeAnythingIsAudited()
        {
            bool restartRequired;
            Assert.Throws<ArgumentException>(() => _deleteService.Delete("APP-7", out restartRequired));

            Assert.Equal(string.Empty, File.ReadAllText(AuditFile));
        }

        [Fact]
        public void PackageWithoutItsContentFolderFailsValidationAndInstallsNothing()
        {
            var packagePath = WritePackage("ToolPackage", "APP-7", ContentType.Application, InstallType.None);
            using (var zip = ZipFile.Read(packagePath))
            {
                zip.RemoveEntry("Contents/APP-7/tool.exe");
                zip.Save();
            }

            Assert.Throws<DirectoryNotFoundException>(() => Update(packagePath));

            Assert.Empty(_browseService.GetContents(new BrowseServiceFilterCriteriaStub()));
            Assert.False(Directory.Exists(Path.Combine(_work, "Contents", "APP-7")));
        }

        [Fact]
        public void OnlyAnApplicationOrARebootStepAsksForARestart()
        {
            Assert.False(Update(WritePackage("Article", "KBA-1", ContentType.KBA, InstallType.None)));
            Assert.True(Update(WritePackage("RebootArticle", "KBA-2", ContentType.KBA, InstallType.Reboot)));

            Assert.Equal(new[] { "KBA-1", "KBA-2" },
                _browseService.GetContents(new BrowseServiceFilterCriteriaStub()).Select(c => c.Id).OrderBy(id => id));
        }
    }
}
