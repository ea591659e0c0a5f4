namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// A source of install packages that hold other versions of a content.
    /// </summary>
    public interface IUpdateSource
    {
        /// <summary>
        /// Gets the install packages that hold the specified content.
        /// </summary>
        /// <param name="contentId">The content unique identifier.</param>
        InstallPackage[] GetUpdates(string contentId);
    }
}
