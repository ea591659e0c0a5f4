/*
 * Holds no data: the only member is an empty parameterless constructor.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.AdditionalMetaData
{
    public class AdditionalMetaData
    {
        public AdditionalMetaData() { }
    }
}
