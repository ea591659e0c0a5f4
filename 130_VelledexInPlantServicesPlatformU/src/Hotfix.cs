using System;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents a hotfix, which is a part of Operating System, that contains details about the Hotfix (e.g. HotfixName and
    /// its InstalledDate) installed/present in the device. 
    /// </summary>
    [Serializable]
    public class Hotfix
    {
        /// <summary>
        /// Specify the Hotfix Name
        /// </summary>
        public string HotfixName { get; set; }

        /// <summary>
        /// Specify the InstalledDate of Hotfix
        /// </summary>
        public DateTime InstalledDate { get; set; }
    }
}
