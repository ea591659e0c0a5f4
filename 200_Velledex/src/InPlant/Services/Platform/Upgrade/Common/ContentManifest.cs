using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Describes a content: its identity, version, type name, dependencies and details.
    /// </summary>
    [Serializable]
    public class ContentManifest
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Publisher { get; set; }

        public ContentVersion Version { get; set; }

        /// <summary>
        /// The name of the CMS content type, for example "Application" or "DD".
        /// </summary>
        public string ContentType { get; set; }

        public ContentDependency[] Dependency { get; set; }

        public ContentDetail[] Details { get; set; }
    }
}
