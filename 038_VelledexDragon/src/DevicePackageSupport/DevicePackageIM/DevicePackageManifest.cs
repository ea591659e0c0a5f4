using System;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    #region Using

    #endregion

    /// <summary>
    ///     Class DevicePackageManifest.
    /// </summary>
    public class DevicePackageManifest
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DevicePackageManifest" /> class.
        /// </summary>
        /// <param name="packageName">Name of the package.</param>
        /// <param name="versionInfo">The version info.</param>
        /// <param name="creationDateTime">The creation date time.</param>
        /// <param name="hostMachineName">Name of the host machine.</param>
        /// <param name="ddFileSourceRootPath">The dd file source root path.</param>
        /// <param name="deviceFileItems">The device file items.</param>
        /// <param name="devicePackageAuthorInfo">The device package author info.</param>
        /// <param name="deviceInfo">The device info.</param>
        /// <exception cref="System.ArgumentNullException">
        /// packageName or versionInfo or creationDateTime or hostMachineName or ddFileSourceRootPath or deviceFileItems or devicePackageAuthorInfo or deviceInfo cannot be null
        /// or
        /// versionInfo cannot be null
        /// or
        /// creationDateTime cannot be null
        /// or
        /// hostMachineName cannot be null
        /// or
        /// ddFileSourceRootPath cannot be null
        /// or
        /// deviceFileItems cannot be null
        /// or
        /// devicePackageAuthorInfo cannot be null
        /// or
        /// deviceInfo cannot be null
        /// </exception>
        public DevicePackageManifest(string packageName, string versionInfo, string creationDateTime,
            string hostMachineName, string ddFileSourceRootPath, DevicePackageFileItems deviceFileItems,
            DevicePackageAuthorInfo devicePackageAuthorInfo, DeviceInfo deviceInfo)
        {
            // Every argument is checked in parameter order, so when several are null the exception
            // names the first one.
            if (packageName == null)
                throw new ArgumentNullException("packageName");
            if (versionInfo == null)
                throw new ArgumentNullException("versionInfo");
            if (creationDateTime == null)
                throw new ArgumentNullException("creationDateTime");
            if (hostMachineName == null)
                throw new ArgumentNullException("hostMachineName");
            if (ddFileSourceRootPath == null)
                throw new ArgumentNullException("ddFileSourceRootPath");
            if (deviceFileItems == null)
                throw new ArgumentNullException("deviceFileItems");
            if (devicePackageAuthorInfo == null)
                throw new ArgumentNullException("devicePackageAuthorInfo");
            if (deviceInfo == null)
                throw new ArgumentNullException("deviceInfo");

            // Only references are stored; the file set and device info stay shared with the
            // caller.
            PackageName = packageName;
            VersionInfo = versionInfo;
            CreationDateTime = creationDateTime;
            HostMachineName = hostMachineName;
            DdFileSourceRootPath = ddFileSourceRootPath;
            DeviceFileItems = deviceFileItems;
            DevicePackageAuthorInfo = devicePackageAuthorInfo;
            // The version is fixed at "1.0" by this constructor and is not a parameter; the
            // parameterless constructor leaves it null, along with every other field.
            ManifestVersion = "1.0";
            DeviceInfo = deviceInfo;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DevicePackageManifest" /> class.
        /// </summary>
        public DevicePackageManifest()
        {
        }

        /// <summary>
        ///     Gets or sets the manifest version.
        /// </summary>
        /// <value>The manifest version.</value>
        public string ManifestVersion { get; set; }

        /// <summary>
        ///     Gets or sets the name of the package.
        /// </summary>
        /// <value>The name of the package.</value>
        public string PackageName { get; set; }

        /// <summary>
        ///     Gets or sets the version info.
        /// </summary>
        /// <value>The version info.</value>
        public string VersionInfo { get; set; }

        /// <summary>
        ///     Gets or sets the creation date time.
        /// </summary>
        /// <value>The creation date time.</value>
        public string CreationDateTime { get; set; }

        /// <summary>
        ///     Gets or sets the name of the host machine.
        /// </summary>
        /// <value>The name of the host machine.</value>
        public string HostMachineName { get; set; }

        /// <summary>
        ///     Gets or sets the dd file source root path.
        /// </summary>
        /// <value>The dd file source root path.</value>
        public string DdFileSourceRootPath { get; set; }

        /// <summary>
        ///     Gets or sets the device file items.
        /// </summary>
        /// <value>The device file items.</value>
        public DevicePackageFileItems DeviceFileItems { get; set; }

        /// <summary>
        ///     Gets or sets the device package author info.
        /// </summary>
        /// <value>The device package author info.</value>
        public DevicePackageAuthorInfo DevicePackageAuthorInfo { get; set; }

        /// <summary>
        ///     Gets or sets the device info.
        /// </summary>
        /// <value>The device info.</value>
        public DeviceInfo DeviceInfo { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Only the package name appears, and a null name, possible only through the
            // parameterless constructor or a setter, prints as empty.
            return string.Format("DEVICE PKG MANIFEST: {0}",
                PackageName);
        }
    }
}
