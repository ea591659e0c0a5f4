namespace Velledex.PlatformComm.Enrollment.Shared
{
    /// <summary>
    /// Provides the keys for the EnrollmentData dictionary
    /// </summary>
    public static class EnrollmentDataKeys
    {
        /// <summary>
        /// PlatformId TO STRING
        /// </summary>
        public const string PlatformId = "PLATFORM_ID";

        /// <summary>
        /// PlatformFriendlyName
        /// </summary>
        public const string PlatformFriendlyName = "PLATFORM_FRIENDLY_NAME";

        /// <summary>
        /// DORDANOR SYSTEM ID
        /// </summary>
        public const string DordanorSystemId = "DORDANOR_SYSTEM_ID";

        /// <summary>
        /// IP Addresses
        /// </summary>
        public const string IpAddresses = "IP_ADDRESSES";

        /// <summary>
        /// Domain
        /// </summary>
        public const string Domain = "DOMAIN";

        /// <summary>
        /// Domain Controller
        /// </summary>
        public const string DomainController = "DOMAIN_CONTROLLER";

        /// <summary>
        /// Topics
        /// </summary>
        public const string Topics = "TOPICS";
    }
}
