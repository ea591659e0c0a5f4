using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents the list of Applications and OS installed on the device.
    /// </summary>
    [Serializable]
    public class Software
    {
        /// <summary>
        /// Default CTOR
        /// </summary>
        public Software()
        {
            // A default Os comes with empty service pack and hotfix lists, so InstalledOs.Hotfixes
            // can be used straight away.
            InstalledOs = new Os();
            // Empty, not null, when the device reports no applications.
            Applications = new List<Application>();
        }

        /// <summary>
        /// Os containing details about the OS and Hotfix.
        /// </summary>
        public Os InstalledOs { get; set; }

        /// <summary>
        /// Applications containing list of applications and its details.
        /// </summary>
        public List<Application> Applications { get; set; }
    }
}
