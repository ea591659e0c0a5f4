namespace Velledex.PlatformComm.Enrollment.Shared
{
    /// <summary>
    /// Platform enrollment state
    /// </summary>
    public enum EnrollmentState
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Enrolled
        /// </summary>
        Enrolled,
        /// <summary>
        /// Locked
        /// </summary>
        Locked,
        /// <summary>
        /// Deleted
        /// </summary>
        Deleted,
        /// <summary>
        /// The platform's server is no longer connected
        /// </summary>
        Disconnected,
        /// <summary>
        /// Added or unlocked, not enrolled
        /// </summary>
        Unpaired,
        /// <summary>
        /// Not known yet
        /// </summary>
        Unknown = None
    }
}
