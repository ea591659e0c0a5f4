/*
 * Lists the kinds of content a package can hold. InvalidContentType comes first, so it has value 0
 * and is the default of an unset field.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    /// <summary>
    ///     Enumerates valid content types
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    public enum ContentType
    {
        InvalidContentType,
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
        PcContent
    }
}
