using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.EnrollmentService.Interface
{
    /// <summary>
    /// Lists the platforms enrolled with (provisioned and managed by) this PC.
    /// </summary>
    public interface IEnrolledPlatforms
    {
        /// <summary>
        /// Returns the identifiers of the enrolled platforms.
        /// </summary>
        List<string> GetEnrolledPlatforms();
    }
}
