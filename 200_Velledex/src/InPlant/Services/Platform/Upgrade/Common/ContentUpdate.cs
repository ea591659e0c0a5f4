using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Names the install package that holds a newer version of a content.
    /// </summary>
    [Serializable]
    public class ContentUpdate
    {
        public ContentUpdate(string installPackageId, string contentId)
        {
        }
    }
}
