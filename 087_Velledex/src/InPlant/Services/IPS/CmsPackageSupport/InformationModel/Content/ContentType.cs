namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.Content
{
    /// <summary>
    /// Content types of the single-content package format. Activation20 is the second activation
    /// format; both activation types are validated by WriteActivationChecker.
    /// </summary>
    public enum ContentType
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
        PcContent,
        Activation20
    }
}
