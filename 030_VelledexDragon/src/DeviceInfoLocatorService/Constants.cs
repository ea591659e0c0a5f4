namespace Velledex.Dragon.DeviceInfoLocatorService
{
    public static class Constants
    {
        /// <summary>
        /// Value names under the upgrade service's registry key that locate the device data.
        /// </summary>
        public static class RegistryConstants
        {
            public const string MetadataDbFilePath = "MetadataDbFilePath";
            public const string DevicesFolder = "DevicesFolder";
            public const string DevicesMetadataFolder = "DevicesMetadataFolder";
        }
    }
}
