namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    using System.Collections.Generic;
    using Velledex.PlatformComm.Interfaces.Requests;

    /// <summary>
    /// Exposes platform IDs, not Platform objects. The overload taking ApplicationId values limits
    /// the result to platforms linked to the given applications.
    /// </summary>
    public interface IEnrolledPlatforms
    {
        /// <summary>
        ///  Returns the list of all enrolled platform IDs
        /// </summary>
        /// <returns>List of platforms</returns>
        IEnumerable<PlatformId> GetEnrolledPlatforms();

        /// <summary>
        ///  Returns the list of all enrolled platform IDs that correspond to one of the supplied platform IDs
        /// </summary>
        /// <param name="appIds">Applications we are filtering by</param>
        /// <returns>List of platforms</returns>        
        IEnumerable<PlatformId> GetEnrolledPlatforms(IEnumerable<ApplicationId> appIds);
    }
}
