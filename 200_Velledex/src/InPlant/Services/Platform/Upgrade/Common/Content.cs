using System;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// A unit of an install package. The derived types tell the repositories where and how it is
    /// deployed; they are listed here so that a serialized content keeps its kind.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ApplicationContent))]
    [XmlInclude(typeof(CommonContent))]
    [XmlInclude(typeof(LicenseContent))]
    [XmlInclude(typeof(ActivationContent))]
    [XmlInclude(typeof(OsContent))]
    [XmlInclude(typeof(DdContent))]
    [XmlInclude(typeof(SwappableFirmwareContent))]
    [XmlInclude(typeof(UpgradeUtilityContent))]
    public class Content
    {
        public Content()
        {
        }

        public Content(string id, ContentManifest manifest)
        {
            Id = id;
            Manifest = manifest;
        }

        public string Id { get; set; }

        public ContentManifest Manifest { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Id, GetType().Name);
        }
    }
}
