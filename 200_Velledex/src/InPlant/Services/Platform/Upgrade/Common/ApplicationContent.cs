using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// An application, deployed from its file; IsOsPart marks an OS cab installed as an
    /// application.
    /// </summary>
    [Serializable]
    public class ApplicationContent : Content
    {
        public ApplicationContent()
        {
        }

        public ApplicationContent(string id, ContentManifest manifest, string fileName, bool isOsPart)
            : base(id, manifest)
        {
            FileName = fileName;
            IsOsPart = isOsPart;
        }

        public string FileName { get; set; }

        public bool IsOsPart { get; set; }
    }
}
