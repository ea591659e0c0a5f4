using Velledex.Dragon.DevicePackageSupport.Common;



namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    #region Using

  

    #endregion

    /// <summary>
    /// Class DeviceInstallationInfo.
    /// </summary>
    public class DeviceInstallationInfo
    {
        /// <summary>
        /// Gets or sets the installation date time.
        /// </summary>
        /// <value>The installation date time.</value>
        public string InstallationDateTime { get; set; }

        /// <summary>
        /// Gets or sets the name of the package.
        /// </summary>
        /// <value>The name of the package.</value>
        public string PackageName { get; set; }

        /// <summary>
        /// Gets or sets the version info.
        /// </summary>
        /// <value>The version info.</value>
        public string VersionInfo { get; set; }

        /// <summary>
        /// Gets or sets the protocol.
        /// </summary>
        /// <value>The protocol.</value>
        public DdProtocol Protocol { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        /// <value>The device id.</value>
        public ulong DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the device rev.
        /// </summary>
        /// <value>The device rev.</value>
        public ulong DeviceRev { get; set; }

        /// <summary>
        /// Gets or sets the dd rev.
        /// </summary>
        /// <value>The dd rev.</value>
        public ulong DdRev { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer id.
        /// </summary>
        /// <value>The manufacturer id.</value>
        public ulong ManufacturerId { get; set; }

        /// <summary>
        /// Gets or sets the name of the manufacturer.
        /// </summary>
        /// <value>The name of the manufacturer.</value>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dictionary.
        /// </summary>
        /// <value><c>true</c> if this instance is dictionary; otherwise, <c>false</c>.</value>
        public bool IsDictionary { get; set; }

        /// <summary>
        /// Gets or sets the name of the dictionary.
        /// </summary>
        /// <value>The name of the dictionary.</value>
        public string DictionaryName { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInstallationInfo"/> class.
        /// </summary>
        public DeviceInstallationInfo()
        {
        }
    }
}
