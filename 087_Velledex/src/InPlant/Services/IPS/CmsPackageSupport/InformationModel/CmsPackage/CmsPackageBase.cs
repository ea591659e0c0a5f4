using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.Content;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage
{
    /// <summary>
    /// A single-content package: identity, the content item, its manifest data and its
    /// content-specific details.
    /// </summary>
    public class CmsPackageBase
    {
        public string PackageId { get; set; }

        public string PackageName { get; set; }

        public string Version { get; set; }

        public PackageType PackageType { get; set; }

        public ContentItem ContentItem { get; set; }

        public ManifestData ManifestData { get; set; }

        public ContentSpecific ContentSpecific { get; set; }

        /// <summary>
        /// The certificate text, null when the package carries none.
        /// </summary>
        public string AuthenticationCertificate { get; set; }
    }
}
