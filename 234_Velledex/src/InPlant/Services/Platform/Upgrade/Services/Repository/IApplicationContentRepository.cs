using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// An interface for a repository for upgrade applications.
    /// </summary>
    public interface IApplicationContentRepository
    {
        /// <summary>
        /// Installs the specified application content.
        /// </summary>
        /// <param name="applicationContent">Application content.</param>
        /// <param name="sourceDirectory">Source directory path.</param>
        void Install(ApplicationContent applicationContent, string sourceDirectory);

        /// <summary>
        /// Uninstalls the specified application content.
        /// </summary>
        /// <param name="applicationContent">Application content.</param>
        void Uninstall(ApplicationContent applicationContent);
    }
}
