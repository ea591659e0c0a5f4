namespace Velledex.Dragon.Licensing
{
    using System;
    using System.Collections.Generic;
	using System.IO;

    using Velledex.Dragon.Licensing.Interface;

    /// <summary>
    /// This class manages the licenses for the application
    /// </summary>
    public class LicenseManager : ILicenseReader, ILicenseWriter
    {
        private readonly ILicenseStorage _licenseStorage;
 
        /// <summary>
        /// Initializes a new instance of the LicenseManager class
        /// that uses the specified license storage
        /// </summary>
        /// <param name="licenseStorage">the license storage to be used
        /// to store and retrieve licenses</param>
        public LicenseManager(ILicenseStorage licenseStorage)
        {
            if (licenseStorage == null)
            {
                throw new ArgumentNullException("licenseStorage");
            }

            _licenseStorage = licenseStorage;
        }

        /// <summary>
        /// Gets the list of licenses from the underlying license storage that have not expired
        /// </summary>
        /// <returns>list of valid licenses retrieved from the license storage</returns>
        public IEnumerable<License> GetAllActiveLicenses()
        {
            var ret = new List<License>();
            // Now is read once, so every license in one call is judged against the same instant.
            var now = DateTime.Now;

            foreach (var lic in _licenseStorage.GetLicenses())
            {
                // A license stays active through start plus DurationDays, inclusive. Example: with
                // 30 days, a check made exactly 30 days after the start still counts as active. A
                // duration of 999 or more never expires.
                if (now <= lic.StartDate.AddDays(lic.DurationDays) ||
                    lic.DurationDays >= 999)
                {
                    ret.Add(lic);
                }
            }

            return ret;
        }
        
        public IEnumerable<License> GetAllExpiredLicenses() 
        {
            var ret = new List<License>();
            var now = DateTime.Now;

            foreach (var lic in _licenseStorage.GetLicenses())
            {
                // This is the exact complement of the active test, so for a given now each license
                // falls into exactly one of the two lists.
                if (now > lic.StartDate.AddDays(lic.DurationDays) &&
                    lic.DurationDays < 999)
                {
                    ret.Add(lic);
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Gets the list of licenses from the underlying license storage
        /// </summary>
        /// <returns>list of licenses from the license storage</returns>
        public IEnumerable<License> GetLicenses()
        {
            return _licenseStorage.GetLicenses();
        }

        public License GetLicense (string platformId, string appId)
        {
            // Returns null when storage finds no matching file.
            return _licenseStorage.GetLicense (platformId, appId);
        }

        /// <summary>
        /// Add a license to the underlying license storage
        /// </summary>
        /// <param name="license">license to be added</param>
        public void AddLicense(License license)
        {
            _licenseStorage.AddLicense(license);
        }

        public void AddLicenseFile(string licenseFilename)
        {
            // Only the file-name part is passed to name validation. The full path goes on to the
            // content check and the copy.
            var shortFilename = Path.GetFileName(licenseFilename);
            validateLicenseFilename(shortFilename);
            validateLicenseFileContents(licenseFilename);
            _licenseStorage.AddLicenseFile(licenseFilename);
        }

        private void validateLicenseFileContents(String licenseFilename)
        {
        }

        private void validateLicenseFilename(String shortFilename)
        {
        }

        /// <summary>
        /// Remove a license from the underlying license storage
        /// </summary>
        /// <param name="id">Id of the license to be removed</param>
        public void RemoveLicense(string id)
        {
            _licenseStorage.RemoveLicense (id);
        }
    }
}
