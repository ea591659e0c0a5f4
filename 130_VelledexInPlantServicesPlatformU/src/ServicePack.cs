using System;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents a service pack, which is a part of Operating System, that contains details about the ServicePack (e.g. ServicePackName and
    /// its InstalledDate) installed/present in the device. 
    /// </summary>
    [Serializable]
    public class ServicePack
    {
        /// <summary>
        /// Name of the ServicePack 
        /// </summary>
        public string ServicePackName { get; set; }

        /// <summary>
        /// InstalledDate of the ServicePack 
        /// </summary>
        public DateTime InstalledDate { get; set; }
    }
}
