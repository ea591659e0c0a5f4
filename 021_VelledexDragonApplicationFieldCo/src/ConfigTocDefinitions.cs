/*
 * Names shared by the index and its entries: the index file name, its element and attribute names,
 * and the enums for a config's kind and protocol. ConfigToc and ConfigTocEntry build every XPath
 * query and attribute access from these strings, so renaming one changes the on-disk format.
 */
using System;

namespace Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc
{
    public static class TocConstants
    {
        /// <summary>
        /// Joined with a backslash to the protocol folder path to form the index file path.
        /// </summary>
        public const string ConfigTocFile = "ConfigToc.xml";

        public const string ConfigRootNode = "ConfigTOC";
        public const string ConfigNode = "ConfigTocEntry";
        public const string ConfigVersion = "Version";
        public const string AttrValue = "Value";

        public const string AttrName = "Name";
        public const string AttrMfgId = "MfgId";
        public const string AttrMfgIdNum = "MfgIdNum";
        public const string AttrDevType = "DevType";
        public const string AttrDevTypeNum = "DevTypeNum";
        public const string AttrDevRev = "DevRev";
        public const string AttrProtocol = "Protocol";
        public const string AttrProtocolRev = "ProtocolRev";
        public const string AttrTag = "Tag";
        public const string AttrDescriptor = "Descriptor";
        public const string AttrKind = "Kind";
        /// <summary>
        /// Values written into the Kind attribute. On reading, only Device maps back to
        /// ConfigKind.Device; any other text becomes User.
        /// </summary>
        public const string AttrKindUser = "User";
        public const string AttrKindDevice = "Device";
        public const string AttrDateModified = "DateModified";
        public const string AttrDevId = "DevId";
    }

    /// <summary>
    /// The type of configuration
    /// </summary>
    public enum ConfigKind
    {
        User        = 0,        // User configuration
        Device      = 1,        // Configuration loaded from device
        /// <summary>
        /// Has no Kind text of its own, so it is serialized as User.
        /// </summary>
        Simulate    = 2         // Simulation configuration
    }

    /// <summary>
    /// The protocol of the configuration
    /// </summary>
    public enum Protocol
    {
        /// <summary>
        /// The enum names are used as the registry value name and the folder name for that
        /// protocol's configs.
        /// </summary>
        HART = 0,
        FF = 1
    }

}
