/*
 * Holds device package file extensions, a stamp string, a subfolder name and path format strings.
 */
namespace Velledex.Dragon.DevicePackageSupport.DevicePackageCommon
{
    public class DevicePackageConstants
    {
        public const string DevicePackageFileExtension = @"ddpkg";
        public const string DevicePackageCertificateFileExtension = "ddpkgCertificate";
        public const string DevicePackageManifestFileExtension = @"ddpkgManifest";
        /// <summary>
        /// With {0}=C:\pkgs and {1}=Pump, string.Format yields C:\pkgs\Pump.ddpkg; the extension
        /// constants above carry no leading dot.
        /// </summary>
        public const string DevicePackageFileNameFormat = @"{0}\{1}.ddpkg";
        public const string DevicePackageExtractionFileNameFormat = @"{0}\{1}\{2}.extraction.log.txt";
        public const string VelledexDevicePackageStampOfApproval = @"DevicePackageVelledexCertified";

        public const string DdFilesSubfolder = "DdFiles";
    }
}
