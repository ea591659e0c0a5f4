using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// This interface has abstract methods to implement an install package analysis service.
    /// </summary>
    public interface IInstallPackageAnalysisService
    {
        /// <summary>
        /// This method tries to get contents by unpacking an install package and instantiating its manifest.
        /// </summary>
        InstallPackage GetContents(string uri);
    }
}
