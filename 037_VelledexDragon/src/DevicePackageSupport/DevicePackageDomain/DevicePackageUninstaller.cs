/*
 * Removes one installed package: it reads the package's manifest from the repository path and
 * rebuilds a DdItem from it. It then deletes the package's entries from the metadata writer and
 * from the repository, and finally deletes the item's DD files with no exclusions. The manifest
 * must be read before the repository entry is deleted.
 */
using System;
using System.IO;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageDomain
{
    public class DevicePackageUninstaller
    {

        // Depedencies
        private readonly IInstalledDevicePackageMetaDataRepository _packageMetadataRepository;
        private readonly IDdFileSystemWriter _ddFileSystemWriter;
        private readonly IMetadataWriter _metadataWriter;

        private readonly string _packageMetadataRepositoryPath;

        public DevicePackageUninstaller( IInstalledDevicePackageMetaDataRepository packageMetadataRepository, 
            IDdFileSystemWriter ddFileSystemWriter,
            IMetadataWriter metadataWriter,
            string packageMetadataRepositoryPath)
        {
            if (packageMetadataRepository == null)
                throw new ArgumentNullException("packageMetadataRepository");
            if (ddFileSystemWriter == null)
                throw new ArgumentNullException("ddFileSystemWriter");
            if (packageMetadataRepositoryPath == null)
                throw new ArgumentNullException("packageMetadataRepositoryPath");
            if (metadataWriter == null)
                throw new ArgumentNullException("metadataWriter");

            // Unlike the installer, the repository path must already exist when the uninstaller is
            // built, or ArgumentException is thrown.
            if (!Directory.Exists(packageMetadataRepositoryPath))
            {
                throw new ArgumentException(string.Format("The package metadata repository path does not exist: {0}", packageMetadataRepositoryPath), "packageMetadataRepositoryPath");
            }

            _packageMetadataRepository = packageMetadataRepository;
            _ddFileSystemWriter = ddFileSystemWriter;
            _metadataWriter = metadataWriter;
            _packageMetadataRepositoryPath = packageMetadataRepositoryPath;
        }

        public void UninstallDevicePackage(string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentException("The package name cannot be empty", "packageName");
            }
            // Null and empty names are rejected above; this lookup needs the entry to still exist,
            // so it precedes both deletions.
            var manifest = _packageMetadataRepository.GetDevicePackageManifest(packageName, _packageMetadataRepositoryPath);
            // Need to create a DD item to handle the removal of the DD files
            var ddItem = DevicePackageFactory.CreateDdItemFromDevicePackageManifest(manifest);

            _metadataWriter.Delete(packageName);
            _packageMetadataRepository.Delete(packageName, _packageMetadataRepositoryPath);

            // No excluded files are passed here, so every file the manifest lists is handed to the
            // writer for deletion.
            _ddFileSystemWriter.Delete(ddItem);
        }
    }
}
