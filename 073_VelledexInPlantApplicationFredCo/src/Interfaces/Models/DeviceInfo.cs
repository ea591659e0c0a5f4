using System.Collections.Generic;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// The device a set of device description files describes, as the DD import screen shows it.
    /// </summary>
    public class DeviceInfo
    {
        public List<string> DdFiles { get; set; }
        public string DdRevision { get; set; }
        public string DeviceName { get; set; }
        public string DeviceRevision { get; set; }
        public string DeviceType { get; set; }
        public string DictionaryName { get; set; }
        public bool IsDictionary { get; set; }
        public bool IsHexadecimal { get; set; }
        public string ManufacturerId { get; set; }
        public string ManufacturerName { get; set; }
        public string Protocol { get; set; }
    }
}
