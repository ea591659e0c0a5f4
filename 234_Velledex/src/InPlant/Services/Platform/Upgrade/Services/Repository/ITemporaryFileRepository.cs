namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// An interface for a repository for a collection of temporary files.
    /// </summary>
    public interface ITemporaryFileRepository
    {
        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets the archive path.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        /// <returns>Path to the archive.</returns>
        string GetArchivePath(string installPackageId);

        /// <summary>
        /// Gets the extraction path.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        /// <returns>Folder where archive was unpacked.</returns>
        string GetExtractionPath(string installPackageId);
    }
}
