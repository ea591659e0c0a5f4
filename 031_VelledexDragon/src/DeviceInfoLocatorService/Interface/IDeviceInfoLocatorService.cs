using System.Collections.Generic;

namespace Velledex.Dragon.DeviceInfoLocatorService.Interface
{
    /// <summary>
    /// Locates the installed device descriptions: protocols, manufacturers, device types and
    /// revisions, the device folders and whether a device package is certified.
    /// </summary>
    public interface IDeviceInfoLocatorService
    {
        IEnumerable<string> GetProtocols();

        IDictionary<ulong, string> GetProtocolManufacturers(string protocol);

        IDictionary<ulong, string> GetManufacturerDeviceTypes(string protocol, ulong manufacturerId);

        IEnumerable<ulong> GetDeviceTypeDeviceRevisions(string protocol, ulong manufacturerId, ulong deviceType);

        ulong GetDeviceRevisionDdRevision(string protocol, ulong manufacturerId, ulong deviceType, ulong deviceRevision);

        string GetDeviceInfoFilePath(string protocol, ulong manufacturerId, ulong deviceType, ulong deviceRevision);

        bool IsCertified(string protocol, ulong manufacturerId, ulong deviceType, ulong deviceRevision, ulong ddRevision);
    }
}
