namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// An interface for a service for unpacking install packages.
    /// </summary>
    public interface IUnpackingService
    {
        /// <summary>
        /// Unpacks the specified install package.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        void Unpack(string installPackageId);

        /// <summary>
        /// Unpacks just the manifest from the specified install package.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        void UnpackManifest(string installPackageId);
    }
}
