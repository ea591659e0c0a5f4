/*
 * Collects string constants used as keys, and several constant names differ from their values: for
 * example, DdProtocol is "ProtocolName". Being const, each value is compiled into its callers, so
 * changing one needs those callers rebuilt.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public static class DetailConstants
    {
        public const string CreationDate = "CreationDate";
        public const string DdProtocol = "ProtocolName";
        public const string DdProtocolRev = "ProtocolRevision";
        public const string DdManufacturerName = "ManufacturerName";
        public const string DdDeviceName = "DeviceName";
        public const string DdManufacturerId = "ManufacturerId";
        public const string DdDeviceType = "DeviceType";
        public const string DdDeviceRevision = "DeviceRevision";
        public const string DdDdRevision = "DdRevision";
        public const string DdDictionaryName = "DictionaryName";
    }
}
