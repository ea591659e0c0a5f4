using System.Collections.Generic;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Lists the installed device packages with their installation time.
    /// </summary>
    public interface IInstalledDevicePackageMetadataReader
    {
        IEnumerable<DeviceInstallationInfo> ReadInstalledDevices();

        IEnumerable<DeviceInstallationInfo> ReadInstalledDevices(string packageName);
    }
}
