using System;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents the System / Device attributes like Serial Number, Model Name, Bios Version and amount of memory in the device.
    /// </summary>
    [Serializable]
    public class SystemAttribute
    {
        /// <summary>
        /// The Systems Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The manufacturers Model Name 
        /// </summary>
        public string Model { get; set; }
        /// <summary>
        /// The manufacturers Serial Number 
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// The manufacturers Tag Number, an additional/optional identifier 
        /// </summary>
        public string TagNumber { get; set; }
        /// <summary>
        /// The BIOS version (Where available - this may not apply to all manufacturers)
        /// </summary>
        public string BiosVersion { get; set; }
        /// <summary>
        /// The manufacturers processor name
        /// </summary>
        public string Processor { get; set; }
        /// <summary>
        /// The amount of memory available on the machine
        /// </summary>
        public string Memory { get; set; }
        /// <summary>
        /// The size of the machines hard drive 
        /// </summary>
        public string DiskDrive { get; set; }
    }
}
