using System.Collections.Generic;

namespace Velledex.Dragon.Licensing.Interface
{
    /// <summary>
    /// Read/Query information about installed licenses
    /// </summary>
    public interface ILicenseReader
    {
        /// <summary>
        /// Gets the list of active licenses installed (not yet expired).
        /// </summary>
        /// <returns>A list of active licenses</returns>
        IEnumerable<License> GetAllActiveLicenses();

        /// <summary>
        /// Gets the list of expired licenses installed.
        /// 
        /// NOTE: this has more limited use since the Licensing System will now be removing expired licenses.
        /// </summary>
        /// <returns>A list of expired licenses</returns>
        IEnumerable<License> GetAllExpiredLicenses();

        /// <summary>
        /// Gets all the license objects that are currently installed
        /// </summary>
        /// <returns>A list of licenses</returns>
        IEnumerable<License> GetLicenses();

        /// <summary>
        /// Looks up a single installed license by platform id and application id, unlike the other
        /// members which return collections.
        /// </summary>
        License GetLicense(string platformId, string appId);
    }
}
