/*
 * None is the zero value and so the default of any InstallType field.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public enum InstallType
    {
        None,
        Normal,
        Reboot
    }
}
