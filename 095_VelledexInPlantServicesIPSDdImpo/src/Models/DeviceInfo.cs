/*
 * Plain data holder describing one device description and its files, shaped for XML serialization;
 * the two flags are marked so they stay out of serialized output.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.DdImportService.Models
{
    public class DeviceInfo
    {
        public string DdRevision { get; set; }

        public string DeviceType { get; set; }

        public string DeviceName { get; set; }

        public string DeviceRevision { get; set; }

        public string DictionaryName { get; set; }

        public string ManufacturerId { get; set; }

        public string ManufacturerName { get; set; }

        public string Protocol { get; set; }
        
        [XmlIgnore]
        public bool IsDictionary { get; set; }

        [XmlIgnore]
        public bool IsHexadecimal { get; set; }

        /// <summary>
        /// Stays null until assigned, because no initializer creates the list.
        /// </summary>
        public List<string> DdFiles { get; set; }
    }
}
