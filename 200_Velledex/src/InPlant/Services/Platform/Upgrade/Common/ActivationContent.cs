using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Activation files, copied to the license folder.
    /// </summary>
    [Serializable]
    public class ActivationContent : CommonContent
    {
        public ActivationContent()
        {
        }

        public ActivationContent(string id, ContentManifest manifest, IEnumerable<string> fileNames, string targetFolder)
            : base(id, manifest, fileNames, targetFolder)
        {
        }
    }
}
