using System;
using Velledex.Dragon.DevicePackageSupport.Common;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceIM
{
    /// <summary>
    /// A description library entry for one device, identified by protocol, manufacturer id, device
    /// type and device revision.
    /// </summary>
    public class DdDevice : DdItem
    {
        /// <summary>
        /// The protocol and numeric ids are not range checked, so zero is accepted for any of them.
        /// </summary>
        public DdDevice(DdProtocol protocol, UInt64 manufacturerId, UInt64 deviceType, UInt64 deviceRevision, DdFiles ddFiles, String manufacturerName, String deviceName)
        {
            // The three reference arguments are checked first, so a null one throws before any
            // property is set.
            if (ddFiles == null)
            {
                throw new ArgumentNullException("ddFiles");
            }

            if (manufacturerName == null)
            {
                throw new ArgumentNullException("manufacturerName");
            }

            if (deviceName == null)
            {
                throw new ArgumentNullException("deviceName");
            }

            Protocol = protocol;
            ManufacturerId = manufacturerId;
            DeviceType = deviceType;
            DeviceRevision = deviceRevision;
            // DdRevision always starts at zero here and has a public setter, so callers assign the
            // real value after construction.
            DdRevision = 0;
            DdFiles = ddFiles;
            ManufacturerName = manufacturerName;
            DeviceName = deviceName;
        }

        /// <summary>
        /// Protocol for the device
        /// </summary>
        public DdProtocol Protocol { get; private set; }

        /// <summary>
        /// Manufacturer id for the device 
        /// </summary>
        public UInt64 ManufacturerId { get; private set; }

        /// <summary>
        /// Device type for the device
        /// </summary>
        public UInt64 DeviceType { get; private set; }

        /// <summary>
        /// Device revision for the device
        /// </summary>
        public UInt64 DeviceRevision { get; private set; }

        /// <summary>
        /// Dd revision for the device
        /// </summary>
        public UInt64 DdRevision { get; set; }

        /// <summary>
        /// Whether the device is a system file
        /// </summary>
        public bool IsSystemFile { get; set; }

        /// <summary>
        /// Whether the device has a safety issue
        /// </summary>
        public bool IsSafetyIssue { get; set; }

        /// <summary>
        /// The universal revision of the device (as obtained from the Device Description)
        /// </summary>
        public UInt64 UniversalRevision { get; set; }

        /// <summary>
        /// The forward compatible value from the device description
        /// </summary>
        public bool IsForwardCompatible { get; set; }

        /// <summary>
        /// Set of all files that belong to this device
        /// </summary>
        public DdFiles DdFiles { get; private set; }

        /// <summary>
        /// ManufacturerName that maps to the ManufacturerId
        /// </summary>
        public String ManufacturerName { get; private set; }

        /// <summary>
        /// DeviceName that maps to the DeviceType
        /// </summary>
        public String DeviceName { get; private set; }

        /// <summary>
        /// Shows only the names, so two revisions of the same device print identically.
        /// </summary>
        public override String ToString()
        {
            return String.Format("DD DEVICE: {0} - {1}", ManufacturerName, DeviceName);
        }
    }
}
