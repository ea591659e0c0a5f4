using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// License files, copied to the license folder.
    /// </summary>
    [Serializable]
    public class LicenseContent : CommonContent
    {
        public LicenseContent()
        {
        }

        public LicenseContent(string id, ContentManifest manifest, IEnumerable<string> fileNames, string targetFolder)
            : base(id, manifest, fileNames, targetFolder)
        {
        }
    }
}
