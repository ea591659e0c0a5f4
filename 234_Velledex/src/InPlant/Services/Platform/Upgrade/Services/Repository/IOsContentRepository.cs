using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// An interface for a repository for OS files.
    /// </summary>
    public interface IOsContentRepository
    {
        /// <summary>
        /// Installs the specified content.
        /// </summary>
        /// <param name="osContent">Content.</param>
        /// <param name="sourceDirectory">Source directory path.</param>
        void Install(OsContent osContent, string sourceDirectory);
    }
}
