/*
 * Lifecycle states that a registration reports through its progress updates.
 */
namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService
{
    public enum PlatformRegistrationServiceState
    {
        Initial,
        Running,
        Paused,
        Cancelled,
        Completed
    }
}
