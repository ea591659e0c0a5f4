namespace Velledex.Dragon.Licensing.Interface
{
    /// <summary>
    /// Interface to check a license
    /// </summary>
    public interface ILicenseChecking
    {
        /// <summary>
        /// Checks if an valid license is available.
        /// </summary>
        /// <param name="id">The unique ID of the software license</param>
        /// <returns>True if a valid license is available</returns>
        bool Check(string id);
    }
}
