namespace     Velledex.PlatformComm.Interfaces.Requests
{
    /// <summary>
    /// Class for common constants
    /// </summary>
    public static class CommonConstants
    {
        /// <summary>
        /// Query request topic tag
        /// </summary>
        public const string RequestsQueryTopicTag = "QUERY_REQUESTS";

        /// <summary>
        /// Remove request topic tag
        /// </summary>
        public const string RequestsRemoveTopicTag = "REMOVE_REQUESTS";

        /// <summary>
        /// Local Request Manager Receiver Application Name
        /// </summary>
        public const string LocalRequestManagerReceiverApp = "LRM_RECEIVER";
    }
}
