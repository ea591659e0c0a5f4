namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// An interface for a repository for a collection of temporary files.
    /// </summary>
    public interface ITemporaryRepository
    {
        /// <summary>
        /// Clears all temporary repositories.
        /// </summary>
        void Clear();

        /// <summary>
        /// Reserves space the specified length.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        /// <param name="length">The length to reserve.</param>
        void Reserve(string installPackageId, int length);

        /// <summary>
        /// Writes the specified data to an open space.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        /// <param name="offset">The offset into the reserved block the specified data is to be written.</param>
        /// <param name="data">The data.</param>
        void Write(string installPackageId, int offset, byte[] data);
    }
}
