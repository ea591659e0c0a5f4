/*
 * Ties device operations to one device, identified by a platform id string, and passes that id to
 * the comm manager on every file and config call. Init stores the id and loads the device's config
 * list into a cache. ConnectDevice only stores the id and does not load the cache. GetTocEntry
 * searches the cache, so Init or GetConfigList must run first for it to find anything.
 * DisconnectDevice sets the id to empty, which makes IsDeviceConnected return false.
 */
namespace ConfigurationManagementApp.BaseClasses
{
    using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
    using System.Collections.Generic;
    using Interfaces;
    using Properties;

    internal class DevicePlatform : IDevicePlatform
    {
        #region Data Members

        private string _id;
        private readonly ICommManager _commManager;
        /// <summary>
        /// Replaced by Init and GetConfigList, emptied by ClearConfigList and searched by
        /// GetTocEntry.
        /// </summary>
        private List<IConfigTocEntry> _configList;
        #endregion

        #region Public Properties

        public string PcDirPath { get; set; }

        #endregion

        #region C'tor

        public DevicePlatform(ICommManager commManager)
        {
            _commManager = commManager;
            _configList = new List<IConfigTocEntry>();
        }

        #endregion

        #region IDevicePlatform implementation

        public void Init(string platformId)
        {
            _id = platformId;
           _configList= _commManager.ReadDeviceConfigs(_id);
        }

        public ICommManager GetCommManagerHandle()
        {
            return _commManager;
        }

        public void ConnectDevice(string platformId)
        {
            _id = platformId;
        }

        public void DisconnectDevice()
        {
            _id = string.Empty;
        }

        /// <summary>
        /// True only when an id is set and equals one of the entries in the comm manager's current
        /// device list; with an empty id the device list is not read at all.
        /// </summary>
        public bool IsDeviceConnected()
        {
            bool isConnected = false;
            if (!string.IsNullOrEmpty(_id))
            {
                var deviceList = _commManager.GetAllConnectedDevices();
                foreach (var connectedDevice in deviceList)
                {
                    if (_id.Equals(connectedDevice))
                    {
                        isConnected = true;
                        break;
                    }
                }
            }
            return isConnected;
        }

        public bool DoesFileExist(string fileName)
        {
            return _commManager.DoesFileExist(_id, fileName);
        }

        public ulong GetFileSize(string fileName)
        {
            return _commManager.GetFileSize(_id, fileName);
        }

        public bool DeleteFile(string fileName)
        {
            return _commManager.DeleteConfig(_id, fileName);
        }

        public List<IConfigTocEntry> GetConfigList()
        {
            // Reads the device again on every call, so the cache and later GetTocEntry lookups
            // match the device's current state.
            _configList = _commManager.ReadDeviceConfigs(_id);
            return _configList;
        }

        public void ClearConfigList()
        {
            if (_configList != null)
            {
                _configList.Clear();
            }
        }

        public IConfigTocEntry GetTocEntry(string confName)
        {
            // Replace removes every occurrence of the extension, not just a trailing one, so
            // "Pump" plus the extension looks up the entry named "Pump"; Find returns null when no
            // entry has that name.
            confName = confName.Replace(Resources.hcfConfigEx, "");
            IConfigTocEntry tocEntry = _configList.Find(entry => entry.Name == confName);
            return tocEntry;
        }

        public bool UpdateTocForAdd(IConfigTocEntry tocEntry, string configName)
        {
            return _commManager.UpdateTocForAdd(_id, tocEntry, configName);
        }

        public bool TransferFileToPc(string fileName, string incomingFolderPath)
        {
            return _commManager.TransferFileToPc(_id, fileName, incomingFolderPath);
        }

        public bool TransferFileToDevice(string fileName)
        {
            return _commManager.TransferFileToDevice(_id, fileName);
        }

        #endregion
    }
}
