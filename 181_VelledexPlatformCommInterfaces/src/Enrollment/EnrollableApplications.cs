/*
 * Shared enrollment constants: two ApplicationId values built once from fixed GUID strings, and
 * two fixed name strings. Each ApplicationId is a single shared instance with a public Id setter,
 * so changing its Id changes it for every user.
 */
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    public static class EnrollableApplications
    {
        public static readonly ApplicationId DragonSyncServicesAppIdCf = new ApplicationId("1A4571A5-6A15-4C3C-A043-0BF6C26D4FE6");
        public static readonly ApplicationId DragonSyncServicesAppIdPc = new ApplicationId("A127BDB3-0CD2-42B6-B8D7-569D56A504C6");
        public static readonly string DragonSyncServicesAppNamePc = "AMS_DEVICE_MANAGER_SYNC_SERVICES_PC";
        public static readonly string DragonSyncServicesAppNameTrex = "AMS_DEVICE_MANAGER_SYNC_SERVICES_TREX";
    }
}
