using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ionic.Zip;
using Velledex.Dragon.DeviceInfoLocatorService.Interface;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageDomain;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Xunit;

namespace Velledex.Tests.DevicePackageSupport
{
    /// <summary>
    /// Device packages built in a temp folder, checked, installed into a devices folder with
    /// their sqlite metadata and uninstalled, through the installer and uninstaller as the
    /// device's installer joins them.
    /// </summary>
    public class DevicePackageTests : IDisposable
    {
        private class TestLogger : ILogger
        {
        }

        private const string Certified = "DevicePackageVelledexCertified";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "DevicePackageTests_" + Guid.NewGuid().ToString("N"));
        private readonly string _source, _certificates, _packages, _extraction, _devices, _metadata, _database;
        private readonly SqliteMetadataReaderWriter _store;
        private readonly DdFileSystemWriter _ddWriter;

        public DevicePackageTests()
        {
            _source = Folder("Source");
            _certificates = Folder("Certificates");
            _packages = Folder("Packages");
            _extraction = Folder("Extraction");
            _devices = Folder("Devices");
            _metadata = Folder("Metadata");
            _database = Path.Combine(_root, "Metadata.db");
            File.WriteAllText(Path.Combine(_root, "Manufacturers.xml"), "<Manufacturers><Manufacturer ID=\"26\" Name=\"Acme Instruments\" /></Manufacturers>");
            _store = new SqliteMetadataReaderWriter(_database, Path.Combine(_root, "Manufacturers.xml"));
            _ddWriter = new DdFileSystemWriter(_devices, new TestLogger());
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private string Folder(string name)
        {
            string path = Path.Combine(_root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Writes a HART device of manufacturer 0x26 into the source tree and zips it with its
        /// manifest and a certificate into the packages folder; returns the package name.
        /// </summary>
        private string BuildPackage(ulong deviceType, ulong deviceRevision, ulong ddRevision, string certificateFirstLine = Certified,
            params string[] extensions)
        {
            string deviceFolder = Path.Combine(_source, "HART", "000026", deviceType.ToString("x4"));
            Directory.CreateDirectory(deviceFolder);
            foreach (var extension in extensions.Length == 0 ? new[] { ".fm8", ".sy8" } : extensions)
            {
                File.WriteAllText(Path.Combine(deviceFolder, string.Format("{0:x2}{1:x2}{2}", deviceRevision, ddRevision, extension)), extension);
            }
            DdDevice device = new DdFileSystemReader(_source).GetDdDeviceWithLatestDdRevision(DdProtocol.HART, 0x26, deviceType, deviceRevision);
            string name = DevicePackageFactory.CreatePackageNameFromDdItem(device);
            File.WriteAllText(Path.Combine(_certificates, name + ".ddpkgCertificate"), certificateFirstLine + "\nsigned");
            DevicePackage package = DevicePackageFactory.CreateDevicePackageFromDdItem(device, _source,
                new DevicePackageCertificate(name + ".ddpkgCertificate", _certificates), new DevicePackageAuthorInfo { Author = "Tester" });

            using (var zip = new ZipFile())
            {
                var manifest = new MemoryStream();
                new XmlSerializer(typeof(DevicePackageManifest)).Serialize(manifest, package.PackageManifest);
                zip.AddEntry(name + ".ddpkgManifest", manifest.ToArray());
                zip.AddFile(Path.Combine(_certificates, name + ".ddpkgCertificate"), "");
                foreach (var item in package.PackageFileItems)
                {
                    zip.AddFile(Path.Combine(item.FileItemSourcePath, item.Filename), "DdFiles/HART/000026/" + deviceType.ToString("x4"));
                }
                zip.Save(Path.Combine(_packages, name + ".ddpkg"));
            }
            return name;
        }

        private DevicePackageInstaller Installer()
        {
            return new DevicePackageInstaller(new TestLogger(), _ddWriter, new DevicePackageExtractor(),
                new InstalledDevicePackageMetaDataRepository(), new DevicePackageFileSystemReader(), _store, _store,
                _extraction, _devices, _metadata);
        }

        private string[] DeviceFiles(ulong deviceType)
        {
            string folder = Path.Combine(_devices, "HART", "000026", deviceType.ToString("x4"));
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0];
        }

        [Theory]
        [InlineData(Certified, true)]
        [InlineData("DevicePackageVelledexCertified ", false)]
        [InlineData("Made elsewhere", false)]
        public void OnlyACertificateWhoseFirstLineIsTheStampIsAccepted(string firstLine, bool accepted)
        {
            string name = BuildPackage(0x1a, 3, 5, firstLine);

            DevicePackage package = new DevicePackageFileSystemReader().Get(name, _packages);

            Assert.Equal("HART_000026_001a_03_05", package.PackageManifest.PackageName);
            Assert.Equal(accepted, DevicePackageValidator.PackageIsVelledexCertified(package.PackageCertificate));
        }

        [Fact]
        public void AMissingCertificateIsNotAccepted()
        {
            Assert.False(DevicePackageValidator.PackageIsVelledexCertified(new DevicePackageCertificate("none.ddpkgCertificate", _certificates)));
        }

        [Fact]
        public void InstallCopiesTheFilesAndRecordsTheMetadataUninstallRemovesThem()
        {
            string name = BuildPackage(0x1a, 3, 5);

            Installer().InstallDevicePackage(name, _packages);

            Assert.Equal(new[] { "0305.fm8", "0305.sy8" }, DeviceFiles(0x1a));
            Assert.True(File.Exists(Path.Combine(_metadata, name + ".ddpkgCertificate")));
            Assert.False(Directory.Exists(Path.Combine(_extraction, name)));
            var installed = Assert.Single(_store.ReadInstalledDevices(name));
            Assert.Equal("05.00", installed.VersionInfo);
            Assert.Equal("Acme Instruments", installed.ManufacturerName);
            var manifest = Assert.Single(_store.ReadDevices(DdProtocol.HART, "Acme Instruments"));
            Assert.Equal(2, manifest.DeviceFileItems.Count());
            Assert.Equal("Tester", manifest.DevicePackageAuthorInfo.Author);

            new DevicePackageUninstaller(new InstalledDevicePackageMetaDataRepository(), _ddWriter, _store, _metadata).UninstallDevicePackage(name);

            Assert.Empty(DeviceFiles(0x1a));
            Assert.Empty(_store.ReadInstalledDevices());
            Assert.Empty(_store.Read());
            Assert.False(File.Exists(Path.Combine(_metadata, name + ".ddpkgManifest")));
        }

        [Fact]
        public void InstallingANewRevisionReplacesTheOldOne()
        {
            string old = BuildPackage(0x1a, 3, 4, Certified, ".fm8", ".sy8");
            Installer().InstallDevicePackage(old, _packages);
            string newer = BuildPackage(0x1a, 3, 5, Certified, ".fm8");

            Installer().InstallDevicePackage(newer, _packages);

            Assert.Equal(new[] { "0305.fm8" }, DeviceFiles(0x1a));
            Assert.Equal(new[] { newer }, _store.ReadInstalledDevices().Select(i => i.PackageName).ToArray());
            Assert.False(File.Exists(Path.Combine(_metadata, old + ".ddpkgManifest")));
        }

        [Fact]
        public void ReinsertingADictionaryUpdatesItsRow()
        {
            var manifest = DevicePackageFactory.CreateManifest("HART_HartDictionary", "1.0", "now", "host", _source,
                new DevicePackageAuthorInfo { Author = "First" },
                new DevicePackageFileItems(new[] { new DevicePackageFileItem("standard.dct", _source) }.ToList()),
                new DeviceInfo(DdProtocol.HART, "HartDictionary") { ManufacturerName = "Any", DeviceName = "Any" });
            _store.Insert(manifest);
            manifest.DevicePackageAuthorInfo.Author = "Second";

            _store.Insert(manifest);

            Assert.Equal("Second", Assert.Single(_store.ReadDictionaries(DdProtocol.HART)).DevicePackageAuthorInfo.Author);
        }

        [Fact]
        public void DeleteUsingContainRemovesEveryPackageWithThePrefix()
        {
            Installer().InstallDevicePackage(BuildPackage(0x1a, 3, 5), _packages);
            Installer().InstallDevicePackage(BuildPackage(0x2b, 1, 1), _packages);

            _store.DeleteUsingContain("HART_000026_001a");

            Assert.Equal(new[] { "HART_000026_002b_01_01" }, _store.ReadInstalledDevices().Select(i => i.PackageName).ToArray());
        }

        [Fact]
        public void APackageEntryLeavingTheFolderIsRefused()
        {
            using (var zip = new ZipFile())
            {
                zip.AddEntry("../outside.txt", "x");
                zip.Save(Path.Combine(_packages, "Evil.ddpkg"));
            }

            Assert.Throws<IOException>(() => new DevicePackageExtractor().Extract("Evil", _packages, _extraction));
            Assert.False(File.Exists(Path.Combine(_extraction, "outside.txt")));
            Assert.Contains("Extraction activity follows --", File.ReadAllText(Path.Combine(_extraction, "Evil", "Evil.extraction.log.txt")));
        }

        [Fact]
        public void APackageWithoutTheDdFilesLayoutIsRefused()
        {
            string name = BuildPackage(0x1a, 3, 5);
            using (var zip = ZipFile.Read(Path.Combine(_packages, name + ".ddpkg")))
            {
                zip.AddEntry("DdFiles/stray.txt", "x");
                zip.Save();
            }

            Assert.Throws<InvalidOperationException>(() => new DevicePackageFileSystemReader().Get(name, _packages));
        }

        [Fact]
        public void ReadingAPackageAgainAfterAFileWasRemovedListsOnlyItsFiles()
        {
            string name = BuildPackage(0x1a, 3, 5);
            new DevicePackageFileSystemReader().Get(name, _packages);
            File.Delete(Path.Combine(_source, "HART", "000026", "001a", "0305.sy8"));
            BuildPackage(0x1a, 3, 5, Certified, ".fm8");

            DevicePackage package = new DevicePackageFileSystemReader().Get(name, _packages);

            Assert.Equal(new[] { "0305.fm8" }, package.PackageFileItems.Select(i => i.Filename).ToArray());
        }

        /// <summary>
        /// Put files each item under DdFiles from its protocol folder on, whatever the case of
        /// that folder and whatever other folders above it hold "hart" in their names.
        /// </summary>
        [Theory]
        [InlineData("Hart", "Hart")]
        [InlineData("Eberhart/FF", "FF")]
        public void PutFilesTheItemsFromTheirProtocolFolderOn(string protocolFolder, string archiveFolder)
        {
            string name = BuildPackage(0x1a, 3, 5);
            DevicePackage read = new DevicePackageFileSystemReader().Get(name, _packages);
            string folder = Path.Combine(_root, protocolFolder, "000026", "001a");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "0305.fm8"), "fm8");

            new DevicePackageFileSystemWriter(_source, new TestLogger()).Put(new DevicePackage(read.PackageManifest, read.PackageCertificate,
                new DevicePackageFileItems(new[] { new DevicePackageFileItem("0305.fm8", folder) }.ToList())));

            using (var zip = ZipFile.Read(Path.Combine(_source, name + ".ddpkg")))
            {
                Assert.Contains("DdFiles/" + archiveFolder + "/000026/001a/0305.fm8", zip.EntryFileNames);
            }
        }

        [Fact]
        public void TheLocatorAnswersFromTheInstalledMetadata()
        {
            string name = BuildPackage(0x1a, 3, 5);
            Installer().InstallDevicePackage(name, _packages);

            IDeviceInfoLocatorService locator = Velledex.Dragon.DeviceInfoLocatorService.Bootstrapper.Bootstrap1(
                _database, _devices, _metadata, Path.Combine(_root, "Manufacturers.xml"));

            Assert.Equal(new[] { "HART" }, locator.GetProtocols().ToArray());
            Assert.Equal("Acme Instruments", locator.GetProtocolManufacturers("hart")[0x26]);
            Assert.Equal(new ulong[] { 3 }, locator.GetDeviceTypeDeviceRevisions("HART", 0x26, 0x1a).ToArray());
            Assert.Equal(5UL, locator.GetDeviceRevisionDdRevision("HART", 0x26, 0x1a, 3));
            Assert.True(locator.IsCertified("HART", 0x26, 0x1a, 3, 5));
            Assert.False(locator.IsCertified("HART", 0x26, 0x1a, 3, 4));
            Assert.Throws<ArgumentException>(() => locator.GetProtocolManufacturers("Profibus"));
        }
    }
}
