using System;
using Velledex.Dragon.DevicePackageSupport.Common;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceIM
{
    /// <summary>
    /// A description library entry for a dictionary rather than a device.
    /// </summary>
    public class DdDictionary : DdItem
    {
        /// <summary>
        /// No argument is null checked here, unlike DdDevice, so DictionaryName and DdFiles may be
        /// null.
        /// </summary>
        public DdDictionary(DdProtocol protocol, String dictionaryName, DdFiles ddFiles)
        {
            Protocol = protocol;
            DictionaryName = dictionaryName;
            DdFiles = ddFiles;
        }

        /// <summary>
        /// Protocol for the DD item
        /// </summary>
        public DdProtocol Protocol { get; private set; }

        /// <summary>
        /// Name of the DD Dictionary
        /// </summary>
        public String DictionaryName { get; private set; }

        /// <summary>
        /// Set of all files that belong to this DD dictionary
        /// </summary>
        public DdFiles DdFiles { get; private set; }

        /// <summary>
        /// DeviceName that maps to the DeviceType
        /// </summary>
        public String DeviceName { get; set; }

        /// <summary>
        /// ManufacturerName that maps to the ManufacturerId
        /// </summary>
        public String ManufacturerName { get; set; }

        /// <summary>
        /// A null DictionaryName prints as an empty string.
        /// </summary>
        public override String ToString()
        {
            return String.Format("DD DICTIONARY: {0}", DictionaryName);
        }
    }
}
