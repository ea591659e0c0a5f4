/*
 * Holds shared values for large-message transfers: a service id and the registry value names that
 * locate transfer folders, a size limit for message-based data, and the file-based topic and
 * filename patterns.
 */
namespace Velledex.PlatformComm.Interfaces.LargeMessage
{
    public class Constants
    {
        public const string ServiceId = "00169CE1-2841-0777-AEDC-CBC70800783D";
        public const string TrexLargeMessageTransferLocationRegistryKeyName = "TrexLargeMessageTransfersLocation";
        public const string PcLargeMessageTransferLocationRegistryKeyName = "PcLargeMessageTransfersLocation";

        public const uint MaxMessageBasedDataSize = 500000;

        public const string FileBasedMessageTopic = "FILEBASED_MESSAGE";
        /// <summary>
        /// The {0} slot is filled through string.Format, so an id of "abc" gives
        /// "abc_Request.plcmlmf".
        /// </summary>
        public const string LargeMessageRequestSourceFilenameFormat = "{0}_Request.plcmlmf";
        public const string LargeMessageResponseSourceFilenameFormat = "{0}_Response.plcmlmf";

    }
}
