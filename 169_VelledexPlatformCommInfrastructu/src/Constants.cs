/*
 * Holds composite format strings for input names; callers fill each {0} placeholder to get a
 * separate name per instance.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    internal static class Constants
    {
        public const string ConnectedPlatformsMessagesInputNamePattern = "MMF_CON_MSG_{0}";
        public const string ConnectedPlatformsRegistrationInfoInputNamePattern = "MMF_CON_REG_{0}";
        public const string ClientNotificationInputNamePattern = "MMF_CON_NTF_{0}";
    }
}
