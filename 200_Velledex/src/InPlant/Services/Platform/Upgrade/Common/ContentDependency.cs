using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// A content or module that a content needs, named by the supplier identifier.
    /// </summary>
    [Serializable]
    public class ContentDependency
    {
        public ContentDependency()
        {
        }

        public ContentDependency(string supplierId, string name, ContentDependencyType type)
        {
            SupplierId = supplierId;
            Name = name;
            Type = type;
        }

        public string SupplierId { get; set; }

        public string Name { get; set; }

        public ContentDependencyType Type { get; set; }
    }
}
