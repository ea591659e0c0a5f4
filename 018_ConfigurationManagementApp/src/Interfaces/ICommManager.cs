namespace ConfigurationManagementApp.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;

    /// <summary>
    /// The communication with the connected units, each named by its platform id.
    /// </summary>
    public interface ICommManager
    {
        /// <summary>
        /// Occurs when units are connected or disconnected.
        /// </summary>
        event EventHandler<ConnectedPlatformsListChangedEventArgs> ConnectedPlatformsListChanged;

        /// <summary>
        /// Gets the platform ids of the connected units.
        /// </summary>
        List<string> GetAllConnectedDevices();

        /// <summary>
        /// Gets the memory available on the unit.
        /// </summary>
        ulong GetAvailableMemorySize();

        /// <summary>
        /// Checks whether the unit holds a configuration file of this name.
        /// </summary>
        bool DoesFileExist(string platformId, string fileName);

        /// <summary>
        /// Gets the size of a configuration file on the unit.
        /// </summary>
        ulong GetFileSize(string platformId, string fileName);

        /// <summary>
        /// Reads the unit's TOC entries that have their configuration file on the unit.
        /// </summary>
        List<IConfigTocEntry> ReadDeviceConfigs(string platformId);

        /// <summary>
        /// Deletes a configuration and its TOC entry from the unit.
        /// </summary>
        bool DeleteConfig(string platformId, string configName);

        /// <summary>
        /// Adds or updates the unit's TOC entry for a configuration, under fileName when given;
        /// false when the updated TOC did not reach the unit.
        /// </summary>
        bool UpdateTocForAdd(string platformId, IConfigTocEntry tocEntry, string fileName);

        /// <summary>
        /// Copies a configuration file from the unit into a PC folder.
        /// </summary>
        bool TransferFileToPc(string platformId, string fileName, string destinationPath);

        /// <summary>
        /// Copies a PC file into the unit's configuration folder.
        /// </summary>
        bool TransferFileToDevice(string platformId, string fileName);
    }
}
