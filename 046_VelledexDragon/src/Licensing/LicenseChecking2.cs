/*
 * Decides the licensing state of one platform and application pair. It fetches a single license
 * through the injected reader and runs it through a fixed sequence of checks. Each check runs only
 * while the status is still ValidLicense, so the first failure decides the result, except between
 * the two date checks. The result always carries a non-null license: the one read, or a new empty
 * License when none was found or the read threw.
 */
namespace Velledex.Dragon.Licensing
{
    using System;

    using Velledex.Dragon.Utility;
    using Velledex.Dragon.Utility.Log;
    using Velledex.Dragon.Licensing.Interface;

    public class LicenseChecking2 : ILicenseChecking2
    {
        private readonly ILog _log;
        private readonly ILicenseReader _licenseReader;

        public LicenseChecking2(ILog log, ILicenseReader licenseReader)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            if (licenseReader == null)
            {
                throw new ArgumentNullException("licenseReader");
            }

            _log = log;
            _licenseReader = licenseReader;
        }

        /// <summary>
        /// Check if application/feature has a valid license.
        /// </summary>
        /// <param name="licenseCheckRequest">platform Id and application license Id to check</param>
        /// <returns>
        /// The check status together with the license found
        /// (an empty license if none was found or it could not be read)
        /// </returns>
        public LicenseCheckResult LicenseCheck(LicenseCheckRequest licenseCheckRequest)
        {
            if (licenseCheckRequest == null)
            {
                throw new ArgumentNullException("licenseCheckRequest");
            }

            License license = null;
            LicenseCheckStatus status = LicenseCheckStatus.ValidLicense;

            try
            {
                license = _licenseReader.GetLicense(licenseCheckRequest.PlatformId, licenseCheckRequest.ApplicationId);

                if (license != null)
                {
                    // The stored serial number must equal the requested platform id. The string
                    // comparison is ordinal and case-sensitive.
                    if (license.SerialNumber != licenseCheckRequest.PlatformId)
                    {
                        status = LicenseCheckStatus.InvalidPlatformId;
                    }

                    if (status == LicenseCheckStatus.ValidLicense &&
                       license.AppId != licenseCheckRequest.ApplicationId)
                    {
                        status = LicenseCheckStatus.InvalidApplicationId;
                    }

                    // A DurationDays of exactly 999 skips both date checks, so such a license
                    // stays valid whatever its start date.
                    if (status == LicenseCheckStatus.ValidLicense && 
                        license.DurationDays != 999)
                    {
                        if (license.StartDate.CompareTo(DateTime.Now) > 0) {
                            status = LicenseCheckStatus.InvalidLicenseStartDate;
                        }

                        // This check runs after the start-date check and overwrites its status
                        // when both fail. Example: a StartDate ten days ago with DurationDays 30
                        // expires twenty days ahead, so the status stays valid. With DurationDays
                        // 5 the license expired five days ago, giving LicenseIsExpired.
                        if (CalculateLicenseExperationDate(license) < DateTime.Now)
                        {
                            status = LicenseCheckStatus.LicenseIsExpired;
                        }
                    }
                }
                else
                {
                    status = LicenseCheckStatus.LicenseNotFound;
                    license = new License();
                }
            }
            catch (Exception)
            {
                // Any exception is turned into InvalidLicense instead of propagating. That
                // includes errors from the reader and AddDays going past the DateTime range.
                status = LicenseCheckStatus.InvalidLicense;
                license = new License();
            }

            return new LicenseCheckResult(status, license);
        }

        private DateTime CalculateLicenseExperationDate(License license)
        {
            // Maps the 999 marker to DateTime.MaxValue so that such a license never compares as
            // earlier than now.
            if (license.DurationDays == 999)
            {
                return DateTime.MaxValue;
            }

            return license.StartDate.AddDays(license.DurationDays);
        }

    }
}
