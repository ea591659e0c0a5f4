using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// What the registry knows about an installed content beside its manifest.
    /// </summary>
    [Serializable]
    public class ContentInfo
    {
        public string ContentId { get; set; }

        public DateTime InstallationDate { get; set; }

        public override string ToString()
        {
            return string.Format("{0} installed {1}", ContentId, InstallationDate);
        }
    }
}
