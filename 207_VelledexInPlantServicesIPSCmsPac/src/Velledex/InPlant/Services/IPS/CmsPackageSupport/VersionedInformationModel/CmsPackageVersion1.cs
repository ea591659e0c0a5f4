/*
 * Sealed concrete form of CmsPackageBase whose constructors fill the four inherited parts. The
 * shorter constructors forward to the four-argument one with null for the certificate and, in the
 * two-argument form, for the additional metadata too, so those parts stay null unless set later.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.AdditionalMetaData;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel
{
    public sealed class CmsPackageVersion1 : CmsPackageBase.CmsPackageBase
    {
        public CmsPackageVersion1()
        { }
        public CmsPackageVersion1(CmsPackageBase.Content.Content[] contents, CmsPackageBase.PackageInformation packageInformation)
            : this(null, null, contents, packageInformation)
        { }
        public CmsPackageVersion1(CmsPackageBase.AdditionalMetaData.AdditionalMetaData additionalMetaData, CmsPackageBase.Content.Content[] contents,
            CmsPackageBase.PackageInformation packageInformation)
            : this (additionalMetaData, null, contents, packageInformation)
        { }
        /// <summary>
        /// Assigns through the inherited virtual setters; since the class is sealed, no subclass
        /// override can run here before construction finishes.
        /// </summary>
        public CmsPackageVersion1(CmsPackageBase.AdditionalMetaData.AdditionalMetaData additionalMetaData, Certificate certificate,
            CmsPackageBase.Content.Content[] contents, CmsPackageBase.PackageInformation packageInformation)
        {
            AdditionalMetaData = additionalMetaData;
            Certificate = certificate;
            Contents = contents;
            PackageInformation = packageInformation;
        }
    }
}
