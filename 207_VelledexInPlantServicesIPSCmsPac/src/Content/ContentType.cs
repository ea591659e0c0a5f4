namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    /// <summary>
    /// InvalidContentType is 0, so a new ContentTypeDetail defaults to it. The later members are
    /// numbered in order, so new values must go at the end to keep existing numbers.
    /// </summary>
    public enum ContentType
    {
        InvalidContentType = 0,
        Application,
        Firmware,
        DD,
        OS,
        Media,
        KBA,
        License,
        Help,
        Activation,
        RegistrationFile,
        PcContent,
        ServiceContract,
        PdfFiles,
        Undefined,
        SettingsFile,
        Excel
    }
}
