/*
 * Serializable record of one installed service pack: its name and install date.
 */
using System;


namespace CommonLibraries.DataTransferObjects
{
    [Serializable()]
    public class ServicePack
    {
        public string ServicePackName { get; set; }
        public DateTime InstalledDate { get; set; }
    }

}
