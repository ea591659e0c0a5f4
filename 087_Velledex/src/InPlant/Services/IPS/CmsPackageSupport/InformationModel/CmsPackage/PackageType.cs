namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage
{
    public enum PackageType
    {
        Application,
        Firmware,
        DD,
        OS,
        Media,
        KBA,
        License,
        Help,
        Activation,
        PcContent
    }
}
