namespace     Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    /// <summary>
    /// Class for LDT constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Topic tag for the LDT topic
        /// </summary>
        public const string TransferTopicTag = "TRANSFER";

        /// <summary>
        /// Topic tag for the status topic
        /// </summary>
        public const string StatusTopicTag = "STATUS";

        /// <summary>
        /// LDT sender application name
        /// </summary>
        public const string TransferApp = "LDT";

        /// <summary>
        /// LDT status sender application name
        /// </summary>
        public const string StatusApp = "LDT_STATUS";

        /// <summary>
        /// LDT local receiver application name
        /// </summary>
        public const string TransferReceiverApp = "LDT_RECEIVER";

        /// <summary>
        /// LDT status local receiver application name
        /// </summary>
        public const string StatusReceiverApp = "LDT_STATUS_RECEIVER";

        /// <summary>
        /// LDT file server application name
        /// </summary>
        public const string TransferFileServerApp = "LDT_FILE_SERVER";

        /// <summary>
        /// LDT server receiver application name
        /// </summary>
        public const string ServerReceiverApp = "LDT_SERVER_RECEIVER";

        /// <summary>
        /// LDT file browse topic tag
        /// </summary>
        public const string LdtBrowseTopicTag = "LDT_BROWSE";

        /// <summary>
        /// LDT file/folder create topic tag
        /// </summary>
        public const string LdtCreateTopicTag = "LDT_CREATE";

        /// <summary>
        /// LDT file/folder delete topic tag
        /// </summary>
        public const string LdtDeleteTopicTag = "LDT_DELETE";

        /// <summary>
        /// LDT file/folder move topic tag
        /// </summary>
        public const string LdtMoveTopicTag = "LDT_MOVE";

        /// <summary>
        /// LDT file/folder copy topic tag
        /// </summary>
        public const string LdtCopyTopicTag = "LDT_COPY";
    }
}
