/*
 * Contract for reading CMS packages in two ways: metadata only, or with full extraction and an
 * optional copy to a destination. It also deletes the folders that extraction leaves behind.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    public interface IReader
    {
        CmsPackageBase ReadAndExtractCmsPackage(string sourceDirectoryName, string packageFileName, string temporaryDiretoryName, string manifestFileName = "manifest.xml",
            string destinationDirectoryName = null);
        CmsPackageBase ReadCmsPackage(string sourceDirectoryName, string packageFileName, string temporaryDiretoryName, string manifestFileName = "manifest.xml",
            string destinationDirectoryName = null);
        /// <summary>
        /// Null deletes everything this reader extracted; a name limits deletion to the locations
        /// that match it.
        /// </summary>
        void ClearExtractedPackages(string packageFileName = null);
    }
}
