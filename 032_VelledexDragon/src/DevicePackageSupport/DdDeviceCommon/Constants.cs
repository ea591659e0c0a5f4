/*
 * Builds directory paths for device data: each protocol gets its own folder, and each manufacturer
 * and device type gets a folder below it. Protocol folder names come from
 * Common.Constants.DdProtocolToProtocolName, and the numeric IDs are written as zero-padded
 * lowercase hex.
 */
using Velledex.Dragon.DevicePackageSupport.Common;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceCommon
{
    public static class Constants
    {
        public const string DevicesDirectoryName = "Devices";
        /// <summary>
        /// Two values, each as at least two lowercase hex digits, for example 1 and 10 give "010a";
        /// values above 0xFF give more digits.
        /// </summary>
        public const string DeviceDdFilenameFormat = "{0:x2}{1:x2}";
        /// <summary>
        /// With root "/data", manufacturer 0x1A and device type 2 on Unix, this gives
        /// "/data/&lt;protocol&gt;/00001a/0002"; the widths are minimums, not limits.
        /// </summary>
        public const string DevicePathFormat = "{0}{1}{2}{3}{4:x6}{5}{6:x4}";
        public const string ProtocolDictionaryPathFormat = "{0}{1}{2}";

        public static string ProtocolDirectoryName(DdProtocol protocol)
        {
            return Common.Constants.DdProtocolToProtocolName(protocol);
        }

        public static string DeviceDirectoryPath(string rootPath, DdProtocol protocol, ulong manufacturerId, ulong deviceType)
        {
            // A root ending in a separator gets a doubled separator, because one is always
            // inserted after it.
            return string.Format(DevicePathFormat, rootPath, System.IO.Path.DirectorySeparatorChar, ProtocolDirectoryName(protocol), System.IO.Path.DirectorySeparatorChar, manufacturerId, System.IO.Path.DirectorySeparatorChar, deviceType);
        }

        public static string ProtocolDictionaryDirectoryPath(string rootPath, DdProtocol protocol)
        {
            return string.Format(ProtocolDictionaryPathFormat, rootPath, System.IO.Path.DirectorySeparatorChar, ProtocolDirectoryName(protocol));
        }
    }
}
