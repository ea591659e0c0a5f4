namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    
    /// <summary>
    /// Defines OS updater
    /// </summary>
    public interface IOsUpdater
    {
        /// <summary>
        /// Updates the specified image file path.
        /// </summary>
        /// <param name="imageFilePath">The image file path.</param>
        /// <param name="imageType">The type of image.</param>
        void Update(string imageFilePath, ImageType imageType);
    }
}
