namespace Velledex.Dragon.Licensing
{
    using System.Collections.Generic;

    using Velledex.Dragon.Licensing.Interface;

    /// <summary>
    /// License storage interface
    /// </summary>
    public interface ILicenseStorage
    {

        /// <summary>
        /// Adds a license to the license storage
        /// </summary>
        /// <param name="license">The license to be added</param>
        void AddLicense(License license);

        /// <summary>
        /// Removes an existing license from the license storage
        /// </summary>
        /// <param name="licenseId">The Id of the license to be removed</param>
        void RemoveLicense(string licenseId);

        /// <summary>
        /// Get the licenses from the underlying license storage
        /// </summary>
        /// <returns>an enumeration of licenses in this license storage</returns>
        IEnumerable<License> GetLicenses();

        /// <summary>
        /// Adds a license file to the license storage
        /// </summary>
        void AddLicenseFile(string licenseFilename);
        /// <summary>
        /// Returns the license stored for this platform and application pair. The file-system
        /// implementation returns null when no file matches, and callers treat null as not found.
        /// </summary>
        License GetLicense (string platformId, string appId);
    }

}
