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
            InstallPackageId = installPackageId;
            ContentId = contentId;
        }

        public string InstallPackageId { get; private set; }

        public string ContentId { get; private set; }
    }
}
