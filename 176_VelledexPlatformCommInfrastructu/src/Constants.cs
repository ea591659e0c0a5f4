namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    static class Constants
    {
        /// <summary>
        /// Fixed identifier shared by every part that uses this service (also in 173's copy of
        /// this class, which is left out of the build).
        /// </summary>
        public const string ServiceId = "00169CE1-2841-0777-AEDC-CBC70800783D";
        /// <summary>
        /// Each pattern takes one argument in place of {0}, so every channel name is unique per id.
        /// </summary>
        public const string MessageBrokerMessagesInputNamePattern = "MMF_MSG_MSG_{0}";
        public const string MessageBrokerRegistrationInfoInputNamePattern = "MMF_MSG_REG_{0}";
        public const string ClientNotificationInputNamePattern = "MMF_MSG_NTF_{0}";
        /// <summary>
        /// 1024 * 800 + 7200 gives 826,400 bytes.
        /// </summary>
        public const int MainBufferSize = 1024 * 800 + 7200;
        public const int LdtBufferSize = 1024 * 4096;
        public const int RegistrationInfoBufferSize = 4 * 1024;
    }
}
