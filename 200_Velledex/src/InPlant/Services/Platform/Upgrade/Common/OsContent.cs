using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// An operating system image, named by its file.
    /// </summary>
    [Serializable]
    public class OsContent : Content
    {
        public OsContent()
        {
        }

        public OsContent(string id, ContentManifest manifest, string osFileName)
            : base(id, manifest)
        {
            OsFileName = osFileName;
        }

        public string OsFileName { get; set; }
    }
}
