using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    ///  Interface class for a repository for all upgrade content.
    /// </summary>
    public interface IContentRepository
    {
        /// <summary>
        /// Installs the specified content.
        /// </summary>
        /// <param name="content">Content.</param>
        /// <param name="sourceDirectory">Source directory path.</param>
        void Install(Content content, string sourceDirectory);

        /// <summary>
        /// Uninstalls the specified content.
        /// </summary>
        /// <param name="content">Content.</param>
        void Uninstall(Content content);
    }
}
