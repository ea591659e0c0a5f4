namespace ConfigurationManagementApp.Interfaces
{
    using System.Collections.Generic;
    using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;

    /// <summary>
    /// The connected unit and its configurations.
    /// </summary>
    public interface IDevicePlatform
    {
        /// <summary>
        /// Selects the unit and reads its configurations.
        /// </summary>
        void Init(string platformId);

        /// <summary>
        /// Provides the communication manager.
        /// </summary>
        ICommManager GetCommManagerHandle();

        /// <summary>
        /// Selects the unit.
        /// </summary>
        void ConnectDevice(string platformId);

        /// <summary>
        /// Forgets the selected unit.
        /// </summary>
        void DisconnectDevice();

        /// <summary>
        /// Checks whether the selected unit is still connected.
        /// </summary>
        bool IsDeviceConnected();

        /// <summary>
        /// Checks whether the unit holds a configuration file of this name.
        /// </summary>
        bool DoesFileExist(string fileName);

        /// <summary>
        /// Gets the size of a configuration file on the unit.
        /// </summary>
        ulong GetFileSize(string fileName);

        /// <summary>
        /// Deletes a configuration from the unit.
        /// </summary>
        bool DeleteFile(string fileName);

        /// <summary>
        /// Reads the unit's configurations again.
        /// </summary>
        List<IConfigTocEntry> GetConfigList();

        /// <summary>
        /// Empties the list of the unit's configurations.
        /// </summary>
        void ClearConfigList();

        /// <summary>
        /// Finds the TOC entry of a configuration in the list read last, or null.
        /// </summary>
        IConfigTocEntry GetTocEntry(string configName);

        /// <summary>
        /// Adds or updates the unit's TOC entry, under configName when given; false when the
        /// updated TOC did not reach the unit.
        /// </summary>
        bool UpdateTocForAdd(IConfigTocEntry tocEntry, string configName);

        /// <summary>
        /// Copies a configuration file from the unit into a PC folder.
        /// </summary>
        bool TransferFileToPc(string fileName, string incomingFolderPath);

        /// <summary>
        /// Copies a PC file into the unit's configuration folder.
        /// </summary>
        bool TransferFileToDevice(string fileName);
    }
}
