/*
 * Holds the string names shared by enrollment code: the topic names for enrollment data, data
 * requests, topic publish, unpublish and resolve, and platform resolve, plus the names of the
 * enrollment platform, its request sender and its two request receivers, and a service identifier.
 */
namespace     Velledex.PlatformComm.Interfaces.Enrollment
{
    /// <summary>
    /// Class for enrollment constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// As const fields these values are copied into each calling assembly at compile time, so
        /// changing one means rebuilding its callers.
        /// </summary>
        public const string EnrollmentTopicName = "ENROLLMENT";
        public const string EnrollmentSetDataRequestTopicName = "ENROLLMENT_LOCAL";
        public const string EnrollmentDataRequestTopicName = "ENROLLMENT_DATA_REQUEST";
        public const string EnrollmentAllDataRequestTopicName = "ENROLLMENT_ALL_DATA_REQUEST";
        public const string EnrollmentFilteredDataRequestTopicName = "ENROLLMENT_LOCAL_DATA_REQUEST";
        public const string TopicPublishTopicName = "TOPIC_PUBLISH";
        public const string TopicUnpublishTopicName = "TOPIC_UNPUBLISH";
        public const string TopicResolveTopicName = "TOPIC_RESOLVE";
        public const string PlatformResolveTopicName = "PLATFORM_RESOLVE";
        /// <summary>
        /// Has the same text as EnrollmentTopicName, but it is a separate constant, so editing one
        /// does not change the other.
        /// </summary>
        public const string EnrollmentPlatformName = "ENROLLMENT";
        public const string EnrollmentRequestSenderName = "ENROLLMENT_REQUEST_SENDER";
        public const string EnrollmentLocalRequestReceiverName = "ENROLLMENT_LOCAL_REQUEST_RECEIVER";
        public const string EnrollmentServerRequestReceiverName = "ENROLLMENT_SERVER_REQUEST_RECEIVER";
        public const string EnrollmentServiceId = "008C00D4-DE71-0777-8D91-D92B8D6E4C4A";
    }
}
