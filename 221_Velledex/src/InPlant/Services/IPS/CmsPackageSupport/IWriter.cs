/*
 * Declares the contract for writing packages into a directory: two create overloads, one per
 * information model, each returning a file name, plus update and delete operations that report
 * their outcome as a bool.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    public interface IWriter
    {
        string CreatePackage(CmsPackageBase cmsPackageBase, string directoryName);
        string CreatePackage(VersionedInformationModel.CmsPackageBase.CmsPackageBase cmsPackageBase, string directoryName, string temporaryDirectoryName);

        bool UpdatePackage(CmsPackageBase cmsPackageBase, string directoryName);
        bool DeletePackage(string fileName, string directoryName);
    }
}
