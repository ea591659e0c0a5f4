using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Keeps the manifest and certificate files of the installed device packages.
    /// </summary>
    public interface IInstalledDevicePackageMetaDataRepository
    {
        void Update(string devicePackageName, string sourceFilePath, string installedDevicePackageMetaDataPath);

        void Delete(string devicePackageName, string installedDevicePackageMetaDataPath);

        DevicePackageManifest GetDevicePackageManifest(string devicePackageName, string installedDevicePackageMetaDataPath);
    }
}
