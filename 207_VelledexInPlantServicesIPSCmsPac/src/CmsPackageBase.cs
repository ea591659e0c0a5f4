/*
 * Groups the four parts of a package (extra metadata, certificate, content array and package
 * information) behind virtual get/set properties with no checks, so any part may be null. Concrete
 * versions such as CmsPackageVersion1 derive from it and fill these parts.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.AdditionalMetaData;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase
{
    public abstract class CmsPackageBase
    {
        private AdditionalMetaData.AdditionalMetaData _additionalMetaData;
        private Certificate _certificate;
        private Content.Content[] _contents;
        private PackageInformation _packageInformation;

        public virtual AdditionalMetaData.AdditionalMetaData AdditionalMetaData
        {
            get { return _additionalMetaData; }
            set { _additionalMetaData = value; }
        }

        public virtual Certificate Certificate
        {
            get { return _certificate; }
            set { _certificate = value; }
        }

        /// <summary>
        /// The array is stored and returned by reference, so changing an element through the getter
        /// changes the package itself.
        /// </summary>
        public virtual Content.Content[] Contents
        {
            get { return _contents; }
            set { _contents = value; }
        }

        public virtual PackageInformation PackageInformation
        {
            get { return _packageInformation; }
            set { _packageInformation = value; }
        }
    }
}
