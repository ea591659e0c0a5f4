using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// An interface for an analysis service for install packages.
    /// </summary>
    public interface IInstallPackageAnalysisService
    {
        /// <summary>
        /// Gets the contents.
        /// </summary>
        /// <param name="uri">The source URI.</param>
        /// <returns>Install package which is currently being installed.</returns>
        InstallPackage GetContents(string uri);        
    }
}
