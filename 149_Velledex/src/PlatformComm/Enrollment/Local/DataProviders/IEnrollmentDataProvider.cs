using Velledex.PlatformComm.Enrollment.Shared;

namespace Velledex.PlatformComm.Enrollment.Local.DataProviders
{
    /// <summary>
    /// One source of values for the local enrollment record; the info provider merges them all.
    /// </summary>
    public interface IEnrollmentDataProvider
    {
        EnrollmentData Get();
    }
}
