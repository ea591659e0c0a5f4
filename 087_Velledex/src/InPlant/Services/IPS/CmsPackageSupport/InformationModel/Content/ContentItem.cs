using System;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.Content
{
    /// <summary>
    /// The one content item of a single-content package. Location is the content file's URI.
    /// </summary>
    public class ContentItem
    {
        public string ContentId { get; set; }

        public string AppId { get; set; }

        public string PartNumber { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public string CreationDate { get; set; }

        public string Publisher { get; set; }

        public ContentType ContentType { get; set; }

        public bool IsContentTargeted { get; set; }

        public bool IsCore { get; set; }

        public bool IsCertified { get; set; }

        public Uri Location { get; set; }

        public string[] OtherFileLocations { get; set; }
    }
}
