using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// An interface for a repository for all the other upgrade content.
    /// </summary>
    public interface ICommonContentRepository
    {
        /// <summary>
        /// Installs the specified content.
        /// </summary>
        /// <param name="commonContent">Content.</param>
        /// <param name="sourceDirectory">Source directory path.</param>
        void Install(CommonContent commonContent, string sourceDirectory);

        /// <summary>
        /// Uninstalls the specified content.
        /// </summary>
        /// <param name="commonContent">Content.</param>
        void Uninstall(CommonContent commonContent);
    }
}
