using System.Collections.Generic;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Unzips .ddpkg files into an extraction folder.
    /// </summary>
    public interface IDevicePackageExtractor
    {
        /// <summary>
        /// Extracts "&lt;ddPackageFilePath&gt;\&lt;ddPackageName&gt;.ddpkg" and returns the folder it
        /// was extracted to.
        /// </summary>
        string Extract(string ddPackageName, string ddPackageFilePath, string ddPackageExtractionsFilePath);

        int ExtractAll(string ddPackageFilePath, string ddPackageExtractionsFilePath);

        IEnumerable<string> GetPackageNamesFromFilePath(string ddPackageFilePath);
    }
}
