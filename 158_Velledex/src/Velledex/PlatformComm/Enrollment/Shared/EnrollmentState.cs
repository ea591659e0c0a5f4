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
        Deleted
    }
}
