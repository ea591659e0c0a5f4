/*
 * Builds a device-info locator by wiring a SQLite metadata reader/writer and a device-data
 * file-system reader into one service that is returned as the interface. Bootstrap reads its paths
 * from registry values under a fixed key. Bootstrap1 takes the same paths as arguments and builds
 * the same object graph.
 */
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;
using Velledex.Dragon.DeviceInfoLocatorService.Implementation;
using Velledex.Dragon.DeviceInfoLocatorService.Interface;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.Dragon.DeviceInfoLocatorService
{
    public static class Bootstrapper
    {
        public static IDeviceInfoLocatorService Bootstrap()
        {
            // Read the registry paths used to locate the device data...
            var registrySettings = new RegistrySettings(RegistrySettings.RootPath, false);
            // The format string has no placeholders, so key is this literal unchanged, and it is
            // the subkey for all three registry reads below.
            var key = string.Format("003952BD-9FD4-0777-B962-183242C8598B");
            var metadataDbFilePath = registrySettings.ReadStringValue(key, Constants.RegistryConstants.MetadataDbFilePath);
            var devicesFolder = registrySettings.ReadStringValue(key, Constants.RegistryConstants.DevicesFolder);
            var devicesMetadataFolder = registrySettings.ReadStringValue(key, Constants.RegistryConstants.DevicesMetadataFolder);
            // The manufacturer ID table must sit inside the devices folder, because the path is
            // joined with a backslash.
            var masterManufacturerIdTableFullFilename = string.Format("{0}\\{1}", devicesFolder, "ManufacturerIDTable.xml");

            var deviceRecordsService = new MetadataReaderBasedDeviceInfoLocatorService(
                new SqliteMetadataReaderWriter(metadataDbFilePath, masterManufacturerIdTableFullFilename),
                new DdFileSystemReader(devicesFolder),
                devicesMetadataFolder);
            return deviceRecordsService;
        }

        /// <summary>
        /// The caller supplies the manufacturer table path here, whereas Bootstrap derives it from
        /// the devices folder.
        /// </summary>
        public static IDeviceInfoLocatorService Bootstrap1(string dbFilePath, string targetDevicesPath, string devicesMetadataFolder,string masterManufacturerIdTableFullFilename)
        {
            var registrySettings = new RegistrySettings(RegistrySettings.RootPath, false);

            var deviceRecordsService = new MetadataReaderBasedDeviceInfoLocatorService(
                new SqliteMetadataReaderWriter(dbFilePath, masterManufacturerIdTableFullFilename),
                new DdFileSystemReader(targetDevicesPath),
                devicesMetadataFolder);
            return deviceRecordsService;
        }
    }
}
