using System;
using Velledex.Dragon.DevicePackageSupport.Common;



namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    #region Using

  

    #endregion

    /// <summary>
    /// Class DeviceInfo.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceInfo" /> class.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="manufacturerId">The manufacturer id.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="deviceRev">The device rev.</param>
        /// <param name="ddRev">The dd rev.</param>
        /// <param name="manufacturerName">Name of the manufacturer.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     manufacturerName or deviceName cannot be null
        /// </exception>
        public DeviceInfo(DdProtocol protocol, ulong manufacturerId, ulong deviceId, ulong deviceRev, ulong ddRev,
            string manufacturerName, string deviceName)
        {
            // Only the two name strings are checked for null; the numeric ids and revisions are
            // value types, so any ulong, including zero, is accepted as given.
            if (manufacturerName == null)
                throw new ArgumentNullException("manufacturerName");
            if (deviceName == null)
                throw new ArgumentNullException("deviceName");

            // This constructor leaves IsDictionary false and DictionaryName null, which marks the
            // instance as describing a single device rather than a dictionary.
            Protocol = protocol;
            ManufacturerId = manufacturerId;
            DeviceId = deviceId;
            DeviceRev = deviceRev;
            DdRev = ddRev;
            ManufacturerName = manufacturerName;
            DeviceName = deviceName;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceInfo" /> class.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="dictionaryName">Name of the dictionary.</param>
        /// <exception cref="System.ArgumentNullException">DictionaryName cannot be null</exception>
        public DeviceInfo(DdProtocol protocol, string dictionaryName)
        {
            if (dictionaryName == null)
                throw new ArgumentNullException("dictionaryName");

            // ManufacturerId, DeviceId, DeviceRev and DdRev stay at zero and both names stay null
            // here, so readers of a dictionary entry must check IsDictionary before using device
            // fields.
            Protocol = protocol;
            DictionaryName = dictionaryName;
            // IsDictionary is what ToString and callers use to tell the two shapes apart; the
            // parameterless constructor leaves it false with every field at its default.
            IsDictionary = true;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceInfo" /> class.
        /// </summary>
        public DeviceInfo()
        {
        }

        /// <summary>
        ///     Gets or sets the protocol.
        /// </summary>
        /// <value>The protocol.</value>
        public DdProtocol Protocol { get; set; }

        /// <summary>
        ///     Gets or sets the manufacturer id.
        /// </summary>
        /// <value>The manufacturer id.</value>
        public ulong ManufacturerId { get; set; }

        /// <summary>
        ///     Gets or sets the device id.
        /// </summary>
        /// <value>The device id.</value>
        public ulong DeviceId { get; set; }

        /// <summary>
        ///     Gets or sets the device rev.
        /// </summary>
        /// <value>The device rev.</value>
        public ulong DeviceRev { get; set; }

        /// <summary>
        ///     Gets or sets the dd rev.
        /// </summary>
        /// <value>The dd rev.</value>
        public ulong DdRev { get; set; }

        /// <summary>
        ///     Gets or sets name of the manufacturer.
        /// </summary>
        /// <value>The name of the manufacturer.</value>
        public string ManufacturerName { get; set; }

        /// <summary>
        ///     Gets or sets name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string DeviceName { get; set; }
        /// <summary>
        /// These four flags and the revision are set only through their setters; no constructor
        /// assigns them, so they start as false and zero.
        /// </summary>
        public bool IsSystemFile { get; set; }
        public bool IsSafetyIssue { get; set; }
        public ulong UniversalRevision { get; set; }
        public bool IsForwardCompatible { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is dictionary.
        /// </summary>
        /// <value><c>true</c> if this instance is dictionary; otherwise, <c>false</c>.</value>
        public bool IsDictionary { get; set; }

        /// <summary>
        ///     Gets or sets name of the dictionary.
        /// </summary>
        /// <value>The name of the dictionary.</value>
        public string DictionaryName { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // A dictionary prints only "DICTIONARY" and hides its name; a device prints
            // "manufacturer - device", for example "DEVICE INFO: Acme - Valve", and prints an
            // empty name where one is null.
            return string.Format("DEVICE INFO: {0}",
                IsDictionary ? "DICTIONARY" : string.Format("{0} - {1}", ManufacturerName, DeviceName));
        }
    }
}
