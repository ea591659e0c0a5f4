namespace Velledex.Dragon.Licensing.Interface
{
    /// <summary>
    /// Status-returning form of license checking, taking a platform and application id pair instead
    /// of a single license id.
    /// </summary>
    public interface ILicenseChecking2
    {
        /// <summary>
        /// Checks if an valid license is available.
        /// </summary>
        /// <param name="licenseCheckRequest">A request for license checking that contains a platformId and an applicationId</param>
        /// <returns>A result holding the status of the license that is associated with the ids in the request</returns>
        LicenseCheckResult LicenseCheck(LicenseCheckRequest licenseCheckRequest);
    }
}
