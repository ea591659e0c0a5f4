using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents an OS content, which is a part of registration, that contains details about the OS (e.g. OSName, ServicePacks,
    /// Build, Hotfixes) and Hotfix details (e.g. HotfixName, InstalledDate) installed/present in the device.
    /// </summary>
    [Serializable]
    public class Os
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public Os()
        {
            // Starts empty so callers can add service packs and hotfixes without a null check. The
            // setter can still replace the list with null.
            ServicePacks = new List<ServicePack>();
            // Same rule as for ServicePacks: empty by default, but the setter still accepts null.
            Hotfixes = new List<Hotfix>();
        }

        /// <summary>
        /// The OSName  
        /// </summary>
        public string OsName { get; set; }
        /// <summary>
        /// The Operating Systems build 
        /// </summary>
        public string Build { get; set; }
        /// <summary>
        /// The ServicePacks available for the given Operating System 
        /// </summary>
        public List<ServicePack> ServicePacks { get; set; }
        /// <summary>
        /// The Hotfixes available for the given Operating System 
        /// </summary>
        public List<Hotfix> Hotfixes { get; set; }
    }
}
