/*
 * Serializable hardware attributes of a system: name, parent platform id, model, serial and tag
 * numbers, BIOS version, processor, memory, disk drive and platform type, all as strings. It also
 * carries the module kind, revision and integer model type that Swappable uses, so a swappable
 * module can be described with the same type.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class SystemAttribute
    {
        public string Name { get; set; }
        public string ParentPlatformId { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string TagNumber { get; set; }
        public string BiosVersion { get; set; }
        public string Processor { get; set; }
        public string Memory { get; set; }
        public string DiskDrive { get; set; }
        public string PlatformType { get; set; }

        //Swappable properties
        public SwappableType ModuleType { get; set; }
        public string ModelRevision { get; set; }
        public int ModelType { get; set; }
    }
}
