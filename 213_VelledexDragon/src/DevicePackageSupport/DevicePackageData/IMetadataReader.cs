using System.Collections.Generic;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Queries the metadata of the installed device packages.
    /// </summary>
    public interface IMetadataReader
    {
        IEnumerable<string> GetOtherVersions(DevicePackageManifest manifest);

        IEnumerable<DdProtocol> GetProtocols();

        IDictionary<ulong, string> GetManufacturers(DdProtocol protocol);

        IDictionary<ulong, string> GetDevices(DdProtocol protocol, ulong manufacturerId);

        IEnumerable<ulong> GetDeviceRevisions(DdProtocol protocol, ulong manufacturerId, ulong deviceId);

        ulong GetDdRevision(DdProtocol protocol, ulong manufacturerId, ulong deviceId, ulong deviceRevision);

        IEnumerable<DevicePackageManifest> Read();

        IEnumerable<DevicePackageManifest> ReadDictionaries();

        IEnumerable<DevicePackageManifest> ReadDictionaries(DdProtocol protocol);

        IEnumerable<DevicePackageManifest> ReadDevices();

        IEnumerable<DevicePackageManifest> ReadDevices(DdProtocol protocol);

        IEnumerable<DevicePackageManifest> ReadDevices(DdProtocol protocol, string manufacturerName);

        IEnumerable<DevicePackageManifest> ReadDevices(DdProtocol protocol, string manufacturerName, string deviceName);
    }
}
