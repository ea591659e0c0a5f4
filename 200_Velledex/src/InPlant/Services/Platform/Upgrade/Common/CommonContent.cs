using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Plain files copied to a target folder of the platform.
    /// </summary>
    [Serializable]
    public class CommonContent : Content
    {
        public CommonContent()
        {
        }

        public CommonContent(string id, ContentManifest manifest, IEnumerable<string> fileNames, string targetFolder)
            : base(id, manifest)
        {
            FileNames = fileNames == null ? new string[0] : fileNames.ToArray();
        }

        public string[] FileNames { get; set; }
    }
}
