/*
 * Keeps copies of a package's manifest and certificate in an installed-metadata folder, named
 * "<name>.ddpkgManifest" and "<name>.ddpkgCertificate". Update copies each of the two files that
 * exists in the source folder, and Delete removes each one that exists in the metadata folder.
 * GetDevicePackageManifest reads the stored manifest back through DevicePackageFileSystemReader.
 */
using System.IO;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    public class InstalledDevicePackageMetaDataRepository : IInstalledDevicePackageMetaDataRepository
    {
        public void Update(string devicePackageName, string sourceFilePath, string installedDevicePackageMetaDataPath)
        {
            // Copy the source .ddpkgManifest file to the installed DevicePackage meta data directory.
            string manifestSource = string.Format(@"{0}/{1}.{2}", sourceFilePath, devicePackageName, "ddpkgManifest");
            // Paths are joined with '/'. For example, "meta" and "Alpha" give
            // "meta/Alpha.ddpkgManifest".
            string manifestDestination = string.Format(@"{0}/{1}.{2}", installedDevicePackageMetaDataPath, devicePackageName, "ddpkgManifest");
            // A missing source file is skipped without error, so Update may copy one of the two
            // files or neither.
            if (File.Exists(manifestSource))
            {
                FileHelper.Copy(manifestSource, manifestDestination, true);
            }

            // Copy the source .ddpkgCertificate file to the installed DevicePackage meta data directory.
            string certificateSource = string.Format(@"{0}/{1}.{2}", sourceFilePath, devicePackageName, "ddpkgCertificate");
            string certificateDestination = string.Format(@"{0}/{1}.{2}", installedDevicePackageMetaDataPath, devicePackageName, "ddpkgCertificate");
            if (File.Exists(certificateSource))
            {
                FileHelper.Copy(certificateSource, certificateDestination, true);
            }
        }

        /// <summary>
        /// When the files are already gone, Delete does nothing, so it can be repeated.
        /// </summary>
        public void Delete(string devicePackageName, string installedDevicePackageMetaDataPath)
        {
            // Delete the .ddpkgManifest file from the installed DevicePackage meta data directory.
            string manifestDestination = string.Format(@"{0}/{1}.{2}", installedDevicePackageMetaDataPath, devicePackageName, "ddpkgManifest");
            if (File.Exists(manifestDestination))
            {
                FileHelper.Delete(manifestDestination);
            }

            // Delete the .ddpkgCertificate file from the installed DevicePackage meta data directory.
            string certificateDestination = string.Format(@"{0}/{1}.{2}", installedDevicePackageMetaDataPath, devicePackageName, "ddpkgCertificate");
            if (File.Exists(certificateDestination))
            {
                FileHelper.Delete(certificateDestination);
            }
        }

        /// <summary>
        /// The reader throws if no manifest for this name is stored in the folder.
        /// </summary>
        public DevicePackageManifest GetDevicePackageManifest(string devicePackageName, string installedDevicePackageMetaDataPath)
        {
            var reader = new DevicePackageFileSystemReader();
            return reader.GetDevicePackageManifestFromFile(devicePackageName, installedDevicePackageMetaDataPath);
        }

    }

}
