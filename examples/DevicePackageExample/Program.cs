using System;
using System.IO;
using System.Xml.Serialization;
using Bootstrap.Interface;
using Bootstrapper.Installer.Cf;
using Ionic.Zip;
using Velledex.Dragon.DeviceInfoLocatorService;
using Velledex.Dragon.DeviceInfoLocatorService.Interface;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageDomain;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace DevicePackageExample
{
    /// <summary>
    /// Builds two device packages (.ddpkg) from a description tree, installs the certified one into
    /// a devices folder with its sqlite metadata, lists it, asks the device info locator about it
    /// and uninstalls it. The package whose certificate the validator does not accept is refused. The
    /// installer takes its dependencies from the bootstrapper installer (014).
    /// </summary>
    public static class Program
    {
        private class ExampleLogger : ILogger
        {
        }

        public static int Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "DevicePackageExample");
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }

            string source = Path.Combine(root, "Source");
            string certificates = Path.Combine(root, "Certificates");
            string packages = Path.Combine(root, "Packages");
            string extraction = Path.Combine(root, "Extraction");
            string devices = Path.Combine(root, "Devices");
            string metadata = Path.Combine(root, "Metadata");
            string database = Path.Combine(root, "Metadata.db");
            string manufacturerTable = Path.Combine(devices, "ManufacturerIDTable.xml");
            foreach (var folder in new[] { source, certificates, packages, extraction, devices, metadata })
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(manufacturerTable, "<Manufacturers><Manufacturer ID=\"26\" Name=\"Acme Instruments\" /></Manufacturers>");

            // Two HART devices in the description tree: manufacturer 0x26, types 0x1a and 0x2b.
            string certified = BuildPackage(source, certificates, packages, 0x1a, 3, 5, "Valve", "DevicePackageVelledexCertified");
            string uncertified = BuildPackage(source, certificates, packages, 0x2b, 1, 2, "Gauge", "Made elsewhere");

            // The installer's dependencies as the bootstrapper hands them to its consumer.
            var logger = new ExampleLogger();
            IBootstrapperConsumer bootstrapper = new BootstrapperInstaller(logger, devices, extraction,
                new DdFileSystemReader(devices), new DdFileSystemWriter(devices, logger), new DevicePackageExtractor(),
                new DevicePackageFileSystemReader(), new InstalledDevicePackageMetaDataRepository());
            var metadataStore = new SqliteMetadataReaderWriter(database, manufacturerTable);
            var ddFileSystemWriter = bootstrapper.GetDdFileSystemWriter();
            var packageReader = bootstrapper.GetDevicePackageRepositoryReader();
            var installer = new DevicePackageInstaller(bootstrapper.GetLogger(), ddFileSystemWriter, bootstrapper.GetDevicePackageExtractor(),
                bootstrapper.GetInstalledDevicePackageMetaDataRepository(), packageReader, metadataStore, metadataStore,
                bootstrapper.GetDevicePackageExtractionPath(), bootstrapper.GetTargetDevicesPath(), metadata);

            foreach (var packageName in new[] { certified, uncertified })
            {
                DevicePackage package = packageReader.Get(packageName, packages);
                if (!DevicePackageValidator.PackageIsVelledexCertified(package.PackageCertificate))
                {
                    Console.WriteLine("Refused {0}: the package is not certified", packageName);
                    continue;
                }

                installer.InstallDevicePackage(packageName, packages);
                Console.WriteLine("Installed {0}", packageName);
            }

            List(metadataStore, devices);

            IDeviceInfoLocatorService locator = Velledex.Dragon.DeviceInfoLocatorService.Bootstrapper.Bootstrap1(database, devices, metadata, manufacturerTable);
            foreach (var protocol in locator.GetProtocols())
            {
                foreach (var manufacturer in locator.GetProtocolManufacturers(protocol))
                {
                    foreach (var deviceType in locator.GetManufacturerDeviceTypes(protocol, manufacturer.Key))
                    {
                        foreach (var revision in locator.GetDeviceTypeDeviceRevisions(protocol, manufacturer.Key, deviceType.Key))
                        {
                            ulong ddRevision = locator.GetDeviceRevisionDdRevision(protocol, manufacturer.Key, deviceType.Key, revision);
                            Console.WriteLine("Locator: {0} {1} {2} rev {3} dd rev {4} in {5}, certified: {6}",
                                protocol, manufacturer.Value, deviceType.Value, revision, ddRevision,
                                locator.GetDeviceInfoFilePath(protocol, manufacturer.Key, deviceType.Key, revision),
                                locator.IsCertified(protocol, manufacturer.Key, deviceType.Key, revision, ddRevision));
                        }
                    }
                }
            }

            new DevicePackageUninstaller(bootstrapper.GetInstalledDevicePackageMetaDataRepository(), ddFileSystemWriter, metadataStore, metadata)
                .UninstallDevicePackage(certified);
            Console.WriteLine("Uninstalled {0}", certified);

            List(metadataStore, devices);
            return 0;
        }

        /// <summary>
        /// Writes one device's description files into the source tree and zips them with their
        /// manifest and certificate into "&lt;packages&gt;/&lt;package name&gt;.ddpkg".
        /// </summary>
        private static string BuildPackage(string source, string certificates, string packages, ulong deviceType,
            ulong deviceRevision, ulong ddRevision, string deviceName, string certificateFirstLine)
        {
            string deviceFolder = Path.Combine(source, "HART", "000026", deviceType.ToString("x4"));
            Directory.CreateDirectory(deviceFolder);
            string baseName = string.Format("{0:x2}{1:x2}", deviceRevision, ddRevision);
            File.WriteAllText(Path.Combine(deviceFolder, baseName + ".fm8"), "device description of the " + deviceName);
            File.WriteAllText(Path.Combine(deviceFolder, baseName + ".sy8"), "symbols of the " + deviceName);
            File.WriteAllText(Path.Combine(deviceFolder, baseName + ".devinfo"),
                string.Format("<DeviceInfo><Manufacturer Value=\"Acme\" /><Device Value=\"{0}\" /></DeviceInfo>", deviceName));

            DdDevice device = new DdFileSystemReader(source).GetDdDeviceWithLatestDdRevision(DdProtocol.HART, 0x26, deviceType, deviceRevision);
            string packageName = DevicePackageFactory.CreatePackageNameFromDdItem(device);
            string certificateName = packageName + "." + "ddpkgCertificate";
            File.WriteAllText(Path.Combine(certificates, certificateName), certificateFirstLine + Environment.NewLine);

            var author = new DevicePackageAuthorInfo { Author = "Example", Company = "Acme", Country = "Nowhere" };
            DevicePackage package = DevicePackageFactory.CreateDevicePackageFromDdItem(device, source,
                new DevicePackageCertificate(certificateName, certificates), author);

            using (var zip = new ZipFile())
            {
                var manifest = new MemoryStream();
                new XmlSerializer(typeof(DevicePackageManifest)).Serialize(manifest, package.PackageManifest);
                zip.AddEntry(packageName + ".ddpkgManifest", manifest.ToArray());
                zip.AddFile(Path.Combine(package.PackageCertificate.FilePath, package.PackageCertificate.Filename), "");
                foreach (var fileItem in package.PackageFileItems)
                {
                    zip.AddFile(Path.Combine(fileItem.FileItemSourcePath, fileItem.Filename),
                        "DdFiles/" + fileItem.FileItemSourcePath.Substring(source.Length + 1));
                }
                zip.Save(Path.Combine(packages, packageName + ".ddpkg"));
            }
            Console.WriteLine("Built {0}.ddpkg ({1} description files)", packageName, package.PackageFileItems.Count());
            return packageName;
        }

        private static void List(IInstalledDevicePackageMetadataReader metadataReader, string devices)
        {
            int count = 0;
            foreach (var installed in metadataReader.ReadInstalledDevices())
            {
                count++;
                Console.WriteLine("Installed package: {0} version {1}, {2} {3}, installed {4} UTC",
                    installed.PackageName, installed.VersionInfo, installed.ManufacturerName, installed.DeviceName,
                    installed.InstallationDateTime);
            }
            string protocolFolder = Path.Combine(devices, "HART");
            Console.WriteLine("{0} installed package(s); description files in the devices folder: {1}", count,
                Directory.Exists(protocolFolder) ? Directory.GetFiles(protocolFolder, "*", SearchOption.AllDirectories).Length : 0);
        }
    }
}
