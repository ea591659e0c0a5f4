using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// Describes a service for a repository of DD files.
    /// </summary>
    public interface IDdContentRepository
    {
        /// <summary>
        /// Installs the specified content.
        /// </summary>
        /// <param name="ddContent">Content.</param>
        /// <param name="sourceDirectory">Source directory path.</param>
        void Install(DdContent ddContent, string sourceDirectory);

        /// <summary>
        /// Uninstalls the specified content.
        /// </summary>
        /// <param name="ddContent">Content.</param>
        void Uninstall(DdContent ddContent);
    }
}
