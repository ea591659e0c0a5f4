namespace Velledex.PlatformComm.Enrollment.Shared
{
    /// <summary>
    /// Common interface for platform enrollment info providers
    /// </summary>
    public interface IEnrollmentInfoProvider
    {
        /// <summary>
        /// Gets enrollment info
        /// </summary>
        /// <returns>Platform record</returns>
        EnrollmentRecord Get();
    }
}
