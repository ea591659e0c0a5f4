/*
 * Reads a CMS package from the given directory and file through the package reader, passing a
 * MockInstall folder under the temp path as the staging destination, and returns the parsed
 * package.
 */
using System.IO;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Test.Mock
{
    public class CmsSupportInstall
    {
        public static CmsPackageBase ReadPackage(string sourceDirectoryName, string packageFileName)
        {
            IReader readerDriver = new Reader();
            string destinationStagingDirectoryName = Path.GetTempPath() + @"\MockInstall\";

            return readerDriver.ReadCmsPackage(sourceDirectoryName, packageFileName,
                destinationStagingDirectoryName);
        }
    }
}
