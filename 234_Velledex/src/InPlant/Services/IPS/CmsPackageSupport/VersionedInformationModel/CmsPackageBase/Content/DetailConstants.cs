namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    /// <summary>
    ///     Container for content detail name constants
    /// </summary>
    public static class DetailConstants
    {
        /// <summary>
        ///     Creation Date content detail
        /// </summary>
        public const string CreationDate = "CreationDate";

        /// <summary>
        ///     Protocol content detail
        /// </summary>
        public const string DdProtocol = "ProtocolName";

        /// <summary>
        ///     Protocol Revision content detail
        /// </summary>
        public const string DdProtocolRev = "ProtocolRevision";

        /// <summary>
        ///     Manufacturer Name content detail
        /// </summary>
        public const string DdManufacturerName = "ManufacturerName";

        /// <summary>
        ///     Device Name content detail
        /// </summary>
        public const string DdDeviceName = "DeviceName";

        /// <summary>
        ///     Manufacturer ID content detail
        /// </summary>
        public const string DdManufacturerId = "ManufacturerId";

        /// <summary>
        ///     Device Type content detail
        /// </summary>
        public const string DdDeviceType = "DeviceType";

        /// <summary>
        ///     Device Revision content detail
        /// </summary>
        public const string DdDeviceRevision = "DeviceRevision";

        /// <summary>
        ///     Device Description (DD) Revision content detail
        /// </summary>
        public const string DdDdRevision = "DdRevision";

        /// <summary>
        ///     Dictionary Name content detail
        /// </summary>
        public const string DdDictionaryName = "DictionaryName";
    }
}
