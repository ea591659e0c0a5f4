using System.Collections.Generic;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Reads device packages and their manifests from a repository folder.
    /// </summary>
    public interface IDevicePackageRepositoryReader
    {
        DevicePackage Get(string packageName, string ddPackageFileRepositoryPath);

        DevicePackageManifest GetDevicePackageManifestFromFile(string packageName, string manifestDirectory);

        IEnumerable<string> GetPackageNamesFromFilePath(string ddPackageFilePath);
    }
}
