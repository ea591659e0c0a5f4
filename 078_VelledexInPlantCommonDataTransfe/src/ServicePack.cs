/*
 * Serializable record of a service pack name and its installed date.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class ServicePack
    {
        public string ServicePackName { get; set; }
        public DateTime InstalledDate { get; set; }
    }
}
