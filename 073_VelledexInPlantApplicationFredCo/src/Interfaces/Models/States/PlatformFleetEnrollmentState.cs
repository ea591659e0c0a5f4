namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States
{
    /// <summary>
    /// Whether the platform is enrolled in this PC's fleet.
    /// </summary>
    public enum PlatformFleetEnrollmentState
    {
        Unknown,
        Enrolled,
        Configuring,
        Unenrolled,
        DisEnrolled
    }
}
