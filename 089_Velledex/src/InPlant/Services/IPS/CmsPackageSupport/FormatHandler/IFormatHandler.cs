/*
 * Contract for format handlers: build a package model from a manifest path, reading from disk or
 * from the archive depending on isExtracting.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.FormatHandler
{
    public interface IFormatHandler
    {
        CmsPackageBase GetContentInfo(string absoluteFileName, bool isExtracting = false);
    }
}
