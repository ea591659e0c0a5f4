using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage
{
    /// <summary>
    /// The content's type details and dependencies, written as cipkgmanifest.xml into the inner
    /// .cipkg archive.
    /// </summary>
    public class ContentSpecific
    {
        public ContentSpecific()
        {
        }

        public ContentSpecific(ContentTypeDetail contentTypeDetail, ContentDependency contentDependency)
        {
            ContentTypeDetail = contentTypeDetail;
            ContentDependency = contentDependency;
        }

        public ContentTypeDetail ContentTypeDetail { get; set; }

        public ContentDependency ContentDependency { get; set; }
    }
}
