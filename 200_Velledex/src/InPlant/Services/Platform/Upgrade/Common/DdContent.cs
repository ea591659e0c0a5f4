using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// A device description package, named by its package name.
    /// </summary>
    [Serializable]
    public class DdContent : Content
    {
        public DdContent()
        {
        }

        public DdContent(string id, ContentManifest manifest, string devicePackageName)
            : base(id, manifest)
        {
            DevicePackageName = devicePackageName;
        }

        public string DevicePackageName { get; set; }
    }
}
