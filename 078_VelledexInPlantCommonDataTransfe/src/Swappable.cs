/*
 * Serializable description of one swappable module: serial number, module kind, integer model
 * type, model name, revision, and the applications installed on it.
 */
using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Common.DataTransferObjects
{
    [Serializable]
    public class Swappable
    {
        public string SerialNumber { get; set; }
        public SwappableType ModuleType { get; set; }
        public int ModelType { get; set; }
        public string ModelName { get; set; }
        public string ModelRevision { get; set; }
        public List<Application> Applications { get; set; }
    }
}
