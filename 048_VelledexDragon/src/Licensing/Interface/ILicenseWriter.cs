namespace Velledex.Dragon.Licensing.Interface
{
    /// <summary>
    /// Provides the ability to create and delete licenses
    /// </summary>
    public interface ILicenseWriter
    {
        /// <summary>
        /// Add license
        /// </summary>
        void AddLicense(License license);

        /// <summary>
        /// Add licensing file
        /// </summary>
        void AddLicenseFile(string licenseFilename);

        /// <summary>
        /// Remove license
        /// </summary>
        void RemoveLicense(string id);
    }
}
