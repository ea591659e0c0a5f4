/*
 * Read-only access to a DD folder tree under Ddrootpath: it looks up one protocol dictionary, one
 * device's newest DD revision, or every device of a protocol.
 */
namespace Velledex.Dragon.DevicePackageSupport.DdDeviceData
{
    using System.Collections.Generic;

    using Velledex.Dragon.DevicePackageSupport.Common;
    using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;

    /// <summary>
    /// Provides basic read-only filesystem access to DD files
    /// </summary>
    public interface IDdFileSystemReader
    {
        string Ddrootpath { get; }

        DdDictionary GetDdDictionary(DdProtocol protocol, string DictionaryName);

        /// <summary>
        /// The shown implementation returns null when the device folder is missing.
        /// </summary>
        DdDevice GetDdDeviceWithLatestDdRevision(
            DdProtocol protocol, ulong manufacturerId, ulong deviceType, ulong deviceRevision);

        List<DdDevice> GetDdDevices(DdProtocol ddProtocol);
    }
}
