using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// The update UpdateNotificationService announces for a content of an install package. No
    /// subscriber reads the ids it is made from, so it keeps none.
    /// </summary>
    [Serializable]
    public class ContentUpdate
    {
        public ContentUpdate(string installPackageId, string contentId)
        {
        }
    }
}
