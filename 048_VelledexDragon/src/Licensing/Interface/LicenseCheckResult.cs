using System;

namespace Velledex.Dragon.Licensing.Interface
{
    /// <summary>
    /// Return the results of a license check
    /// </summary>
    public class LicenseCheckResult
    {
        /// <summary>
        /// The status of the license being checked
        /// </summary>
        public LicenseCheckStatus LicenseCheckStatus { get; set; }

        /// <summary>
        /// When valid, the license information.  Can be null if license is invalid or not found.
        /// </summary>
        public License License { get; set; }

        /// <summary>
        /// A license object is required even though the License property documents null for invalid
        /// or missing licenses.
        /// </summary>
        public LicenseCheckResult(
                LicenseCheckStatus licenseCheckStatus,
                License license
            )
        {
            // A null license throws here, so callers reporting a not-found or invalid status must
            // still pass a License instance.
            if (null == license)
            {
                throw new ArgumentNullException("license");
            }

            // The status is stored as given and is not checked against the license contents.
            this.LicenseCheckStatus = licenseCheckStatus;
            this.License = license;
        }
    }

    /// <summary>
    /// The status of a license check
    /// </summary>
    public enum LicenseCheckStatus
    {
        /// <summary>
        /// The license is structured properly and is being served by the central licensing storage
        /// </summary>
        ValidLicense = 0,

        /// <summary>
        /// The license is not valid because the platform id is incorrect
        /// </summary>
        InvalidPlatformId = 1,

        /// <summary>
        /// The license could not be found in the central licensing storage
        /// </summary>
        LicenseNotFound = 2,

        /// <summary>
        /// The license is now expired
        /// </summary>
        LicenseIsExpired = 3,

        /// <summary>
        /// The license contains a start time that corresponds to an invalid value
        /// </summary>
        InvalidLicenseStartDate = 4,

        /// <summary>
        /// The ApplicationId associated with the license could not be found in the license file
        /// </summary>
        InvalidApplicationId = 5,

        /// <summary>
        /// A non-specific license issue has arisen
        /// </summary>
        InvalidLicense = 6,

        /// <summary>
        /// A general error has occurred when checking the license
        /// </summary>
        GeneralError = 99 // An arbitrary number to distinguish exception generated error

    }
}
