/*
 * Installs device packages by passing a named package through the extractor, the installed-package
 * repository, the manifest reader and the metadata reader and writer, with the DD files on disk in
 * step with that metadata. Extraction yields a temporary folder whose DdFiles subfolder is copied
 * into the devices folder. The repository is updated from that folder before it is deleted. The
 * manifest is then read back from the metadata path to find and remove other versions. Removal
 * spares any filename the new manifest lists, so files just copied under the same names survive,
 * and only then is the new manifest inserted.
 */
using System;
using System.IO;
using System.Linq;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DdDeviceDomain;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageDomain
{
    /// <summary>
    /// Provides function that installs a new device package, or upgrades one.
    /// Each call to InstallDevicePackage extracts the device package identified by the specified package name
    /// to the extraction folder, copies its DD files to the devices folder and records the package metadata.
    /// Any other installed versions of the same device are then uninstalled before the new metadata is inserted.
    /// </summary>
    public class DevicePackageInstaller
    {
        private readonly ILogger _logger;
        private readonly IDdFileSystemWriter _ddFileSystemWriter;
        private readonly IDevicePackageExtractor _packageExtractor;
        private readonly IInstalledDevicePackageMetaDataRepository _installedPackageRepository;
        private readonly IDevicePackageRepositoryReader _packageRepositoryReader;
        private readonly string _extractionPath;
        private readonly string _devicesPath;
        private readonly string _metadataPath;
        private readonly IMetadataWriter _metadataWriter;
        private readonly IMetadataReader _metadataReader;

        /// <summary>
        /// Works depth first, so each subfolder is emptied and removed before its parent's own
        /// files are deleted and the parent itself is removed. If the final Directory.Delete throws
        /// IOException or UnauthorizedAccessException it is retried once, and a second failure
        /// propagates to the caller.
        /// </summary>
        private static void DeleteDirectory(string path)
        {
            foreach (var directory in Directory.GetDirectories(path))
            {
                DeleteDirectory(directory);
            }

            foreach (var file in Directory.GetFiles(path))
            {
                FileHelper.Delete(file);
            }
            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException)
            {
                Directory.Delete(path, true);
            }
            catch (UnauthorizedAccessException)
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Every dependency and path must be non-null or ArgumentNullException is thrown; unlike
        /// the uninstaller, the paths are not checked for existence here.
        /// </summary>
        public DevicePackageInstaller(ILogger logger,
            IDdFileSystemWriter ddFileSystemWriter,
            IDevicePackageExtractor packageExtractor,
            IInstalledDevicePackageMetaDataRepository installedPackageRepository,
            IDevicePackageRepositoryReader packageRepositoryReader,
            IMetadataWriter metadataWriter,
            IMetadataReader metadataReader,
            string extractionPath,
            string devicesPath,
            string metadataPath)
        {
            if (logger == null) throw new ArgumentNullException("logger");

            if (ddFileSystemWriter == null)
                throw new ArgumentNullException("ddFileSystemWriter");
            if (packageExtractor == null) throw new ArgumentNullException("packageExtractor");
            if (installedPackageRepository == null) throw new ArgumentNullException("installedPackageRepository");
            if (packageRepositoryReader == null) throw new ArgumentNullException("packageRepositoryReader");
            if (metadataWriter == null) throw new ArgumentNullException("metadataWriter");
            if (metadataReader == null) throw new ArgumentNullException("metadataReader");
            if (extractionPath == null) throw new ArgumentNullException("extractionPath");
            if (devicesPath == null) throw new ArgumentNullException("devicesPath");
            if (metadataPath == null) throw new ArgumentNullException("metadataPath");

            _logger = logger;
            _ddFileSystemWriter = ddFileSystemWriter;
            _packageExtractor = packageExtractor;
            _installedPackageRepository = installedPackageRepository;
            _packageRepositoryReader = packageRepositoryReader;
            _metadataWriter = metadataWriter;
            _metadataReader = metadataReader;
            _extractionPath = extractionPath;
            _devicesPath = devicesPath;
            _metadataPath = metadataPath;
        }

        public void InstallDevicePackage(string ddPackageName, string ddPackagesPath)
        {
            var unZippedDevicePackagePath = _packageExtractor.Extract(ddPackageName, ddPackagesPath, _extractionPath);

            // The extracted package must hold its DD files in a DdFiles subfolder; for example an
            // extraction result of C:\ext\Pkg gives C:\ext\Pkg\DdFiles.
            var sourcepath = string.Format(@"{0}\DdFiles", unZippedDevicePackagePath);
            // The repository update below is given the extracted folder, so it must run before
            // DeleteDirectory removes that folder.
            DdFileSystemManager.CopyDevicePathFiles(sourcepath, _devicesPath, true);

            // Update the package meta data
            _installedPackageRepository.Update(ddPackageName, unZippedDevicePackagePath, _metadataPath);

            // Delete the extracted files.
            DeleteDirectory(unZippedDevicePackagePath);

            // install meta data now
            var manifest = _packageRepositoryReader.GetDevicePackageManifestFromFile(ddPackageName, _metadataPath);

            // Each returned entry is used as a package name for uninstalling; a null or empty
            // result skips uninstalling entirely.
            var otherVersions = _metadataReader.GetOtherVersions(manifest);

            if (otherVersions != null && otherVersions.Any())
            {
                foreach (string version in otherVersions)
                {
                    // The filenames of the newly installed package are passed as exclusions. This
                    // keeps DD files shared by name with an older version from being deleted along
                    // with it. If the manifest has no file items, null is passed and no file is
                    // spared.
                    System.Collections.Generic.List<string> ignoredfiles = null;
                    if (manifest.DeviceFileItems != null)
                    {
                        ignoredfiles = (from devicePackageFileItem in manifest.DeviceFileItems select devicePackageFileItem.Filename).ToList();
                    }

                    UninstallPreviousVersion(version, ignoredfiles);
                }
            }

            // The insert comes after all older versions are removed; if an uninstall throws, the
            // files are already copied and the repository updated, but this insert never happens.
            _metadataWriter.Insert(manifest);
        }

        /// <summary>
        /// Packages are installed in the order the reader returns them. An exception from any one
        /// stops the loop and propagates, so the count is returned only when all succeed.
        /// </summary>
        public int InstallDevicePackagesAll(string ddPackagesPath)
        {
            var installedpackages = 0;
            var packagelist = _packageRepositoryReader.GetPackageNamesFromFilePath(ddPackagesPath);
            foreach (var packageName in packagelist)
            {
                InstallDevicePackage(packageName, ddPackagesPath);
                installedpackages++;
            }

            return installedpackages;
        }

        /// <summary>
        /// The old manifest must be read before its repository entry is deleted, since it supplies
        /// the DdItem that later tells the file writer which DD files to remove.
        /// </summary>
        private void UninstallPreviousVersion(string packageName, System.Collections.Generic.List<string> excludedFiles = null)
        {
            var oldmanifest = _installedPackageRepository.GetDevicePackageManifest(packageName, _metadataPath);
            var ddItem = DevicePackageFactory.CreateDdItemFromDevicePackageManifest(oldmanifest);
            // also delete the file(s) for this version
            _metadataWriter.Delete(packageName);

            _installedPackageRepository.Delete(packageName, _metadataPath);

            _ddFileSystemWriter.Delete(ddItem, excludedFiles);
        }
    }
}
