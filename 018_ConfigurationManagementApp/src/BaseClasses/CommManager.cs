using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.LargeDataTransfer;
using Velledex.PlatformComm.Requests;
using ConfigurationManagementApp.Interfaces;
using ConfigurationManagementApp.Properties;

using System.Runtime.Remoting;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Platform = Velledex.PlatformComm.Interfaces.Enrollment.Platform;



namespace ConfigurationManagementApp.BaseClasses
{
    /// <summary>
    /// Manages all the communications with the available Trex devices.
    /// </summary>
    internal class CommManager : ICommManager, IManager
    {
        /// <summary>
        /// Path to store config file
        /// </summary>
        private const string ConfigFilePath = @"\sdmemory\devconfig\hart\";

        /// <summary>
        /// Name of config toc file
        /// </summary>
        private const string ConfigTocFileName = "ConfigToc.xml";

        /// <summary>
        /// Occurs when the list of connected platforms changes.
        /// </summary>
        public event EventHandler<ConnectedPlatformsListChangedEventArgs> ConnectedPlatformsListChanged;

        /// <summary>
        /// Gets or sets the file encryption.
        /// </summary>
        public IConfigEncryption FileEncryption { get; set; }

        /// <summary>
        /// Holds the config TOC file lock
        /// </summary>
        private readonly object _configTocFileLock = new object();

        /// <summary>
        /// Holds the Platform Object
        /// </summary>
        private readonly IConnectedPlatforms _connectedPlatforms;

        /// <summary>
        /// Holds the files system request.
        /// </summary>
        private readonly FileSystemRequestSender _fileSystemRequestSender;

        /// <summary>
        /// Holds the transfer request.
        /// </summary>
        private readonly ILargeDataTransfer _transferRequestSender;

        /// <summary>
        /// Holds the connected devices.
        /// </summary>
        private List<Platform> _devices;

        /// <summary>
        /// Holds the local tocfile destination
        /// </summary>
        private readonly string _localTrexTocDestination;

        /// <summary>
        /// Logger to keep track of all logs.
        /// </summary>
        private readonly ILog _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommManager"/> class.
        /// </summary>
        /// <param name="connectedPlatforms">The connected platforms.</param>
        /// <param name="fileSender">The file sender.</param>
        /// <param name="transferSender">The transfer sender.</param>
        /// <param name="logger">The logger.</param>
        public CommManager(IConnectedPlatforms connectedPlatforms, FileSystemRequestSender fileSender, ILargeDataTransfer transferSender, ILog logger)
        {
            try
            {
                _connectedPlatforms = connectedPlatforms;
                _fileSystemRequestSender = fileSender;
                _transferRequestSender = transferSender;
                _devices = new List<Platform>();
                _logger = logger;
                _localTrexTocDestination = Environment.ExpandEnvironmentVariables(Resources.TocRepositoryPath);

                lock (_configTocFileLock)
                {   //requirements- after actual application shutdown toc file must not exist on offlineconfig folder 
                    // The local TOC copy is removed at startup so no stale file from an earlier
                    // session is read before a device's TOC has been transferred.
                    File.Delete(Path.Combine(_localTrexTocDestination, ConfigTocFileName));
                }

                //requirements- after actual application shutdown platform onnected event comes after aproximately 3 second
                //so introduced 3 second delay as turning on the switch sometimes doesnot generate Connectedplatforms event.
                _connectedPlatforms.ConnectedPlatformsListChanged += OnConnectedPlatformsListChanged;
                // The handler is attached before the wait so a platform event during the sleep is
                // not lost. This constructor blocks its caller for 3 seconds.
                Thread.Sleep(3000);
                // This forces an initial scan, so devices already connected at start are reported
                // even if no event arrives.
                OnConnectedPlatformsListChanged(null, null);
            }
            catch (Exception exception)
            {
                // Any failure here is only logged. The instance can end up with some fields unset,
                // for example _logger if the exception happens before it is assigned.
                _logger.Error(exception.Message + exception.StackTrace);
            }
        }

        /// <summary>
        /// Reads a configuration file staged on the PC, such as one fetched from a unit.
        /// </summary>
        /// <param name="configName">Path of the file.</param>
        /// <returns>Its content, or an empty string when it does not exist.</returns>
        public string ReadConfig(string configName)
        {
            return File.Exists(configName) ? File.ReadAllText(configName) : string.Empty;
        }

        /// <summary>
        /// Writes a configuration file to stage it on the PC, for a transfer to a unit.
        /// </summary>
        /// <param name="configName">Path of the file.</param>
        /// <param name="configData">Its content.</param>
        /// <returns>True when written.</returns>
        public bool WriteConfig(string configName, string configData)
        {
            File.WriteAllText(configName, configData);
            return true;
        }

        /// <summary>
        /// Gets the list of all connected devices.
        /// </summary>
        /// <returns>The list of connected devices</returns>
        public List<string> GetAllConnectedDevices()
        {
            var finalListOfDevice = new List<string>();
            try
            {
                if (_connectedPlatforms != null)
                {
                    // The lock is held across the platform query and the rebuild of _devices, so
                    // the worker never sees a half-replaced list.
                    _deviceLock.WaitOne();
                    _devices = GetConnectedTrexList();
                    foreach (Platform device in _devices)
                    {
                        finalListOfDevice.Add(device.Id.Id);
                    }
                    _deviceLock.ReleaseMutex();
                }
            }
            catch(Exception exception)
            {
                _logger.Error(exception.Message + exception.StackTrace);
                // A release here can throw if the failure happened before WaitOne, because this
                // thread then does not own the mutex.
                _deviceLock.ReleaseMutex();
            }
            return finalListOfDevice;
        }

        /// <summary>
        /// Gets the memory available.
        /// </summary>
        /// <returns>The memory size available</returns>
        public ulong GetAvailableMemorySize()
        {
            try
            {
                // A fixed size is returned; the device is never queried.
                return 1000000;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Check if file exists in remote file folder
        /// </summary>
        /// <param name="platformId">target platform id to check file</param>
        /// <param name="fileName">file name </param>
        /// <returns></returns>
        public bool DoesFileExist(string platformId, string fileName)
        {
            bool found = false;
            try
            {
                if ((_fileSystemRequestSender != null) && (!string.IsNullOrEmpty(platformId)))
                {
                    var specifier = FileSystemRequestSender.BuildBrowseSpecifier(platformId, ConfigFilePath);
                    specifier.VerificationType = RequestDeliveryVerificationType.FullAck;

                    //Make request
                    var operation = _fileSystemRequestSender.BeginRequest(specifier, ao => { }, null);

                    // Read the result                
                    var resultOfOperation = _fileSystemRequestSender.EndRequest(operation);

                    // The match is on the file name alone, ignoring case, so the device folder
                    // path does not have to match.
                    foreach (LdtItem item in resultOfOperation.TopicResultData.Data.Items)
                    {
                        var single_file_name = Path.GetFileName(item.Path);
                        if ((single_file_name != null) && (single_file_name.Equals(fileName, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            found = true;
                            break;
                        }
                    }
                }            
            }
            catch (Exception exception)
            {
                _logger.Error(string.Format("Error checking if remote file ({0}) exists for platform ({1}). {2}", fileName, platformId,
                    exception.Message + exception.StackTrace));
                found = false;
            }
            return found;
        }

        /// <summary>
        /// Get the file size in remote file folder
        /// </summary>
        /// <param name="platformId">target platform id to check file</param>
        /// <param name="fileName">file name </param>
        /// <returns>file size</returns>
        public ulong GetFileSize(string platformId, string fileName)
        {
            ulong filesize = 0;
            try
            {
                if ((_fileSystemRequestSender != null) && (!string.IsNullOrEmpty(platformId)))
                {
                    var specifier = FileSystemRequestSender.BuildBrowseSpecifier(platformId, ConfigFilePath);
                    specifier.VerificationType = RequestDeliveryVerificationType.FullAck;
                    specifier.DeliveryType = RequestDeliveryType.Reliable;
                    //Make request
                    var operation = _fileSystemRequestSender.BeginRequest(specifier, ao => { }, null);

                    // Read the result
                    var resultOfOperation = _fileSystemRequestSender.EndRequest(operation);
                    foreach (LdtItem item in resultOfOperation.TopicResultData.Data.Items)
                    {
                        // This is a substring match on the full path, so "a.hcf" also matches
                        // "ba.hcf". If several items match, the last one in the list wins.
                        var found = item.Path.Contains(fileName);
                        if (found)
                        {
                            filesize = item.Size;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error(string.Format("Error getting file size for remote file ({0}) for platform ({1}). {2}", fileName, platformId,
                    exception.Message + exception.StackTrace));
                filesize = 0;
            }
            return filesize;
        }

        /// <summary>
        /// Gets all configurations from the TREX device (QA)
        /// </summary>
        /// <param name="platformId">The platformId of Trex Device.</param>
        /// <returns>List of configulation from Trex Device</returns>
        public List<IConfigTocEntry> ReadDeviceConfigs(string platformId)
        {
            List<IConfigTocEntry> listOftocFromTrexDevice = new List<IConfigTocEntry>();
            try
            {
                if ((!string.IsNullOrEmpty(platformId)) && (_fileSystemRequestSender != null) && (_transferRequestSender != null))
                {
                    //*.hcf file names are assume to be same on ConfigToc.xml file
                    //*.hcf on trex and temp folder on laptop.
                    var tocSourcePath = @"\sdmemory\devconfig\hart\ConfigToc.xml";
                    // The hart/Toc folder on sdmemory is not used by Toc Viewer app, ConfigToc.xml file is used.
                    lock (_configTocFileLock)
                    {
                        // This overwrites the local TOC copy with the device's copy. It runs under
                        // the TOC lock so a concurrent add or delete cannot edit the file
                        // mid-transfer.
                        var requestSpecifier = LargeDataTransferSpecifierBuilder.Build(tocSourcePath, platformId, PlatformManager.LocalPlatformName, _localTrexTocDestination);
                        requestSpecifier.VerificationType = RequestDeliveryVerificationType.FullAck;
                        var ldt = _transferRequestSender.BeginTransfer(requestSpecifier, null, null);
                        var result = _transferRequestSender.EndTransfer(ldt);
                        // If the TOC transfer fails, an empty list is returned rather than stale
                        // local entries.
                        if (result.Status.IsSuccessful) //ConfifToc.xml file successfully transferred to the pc
                        {
                            var specifier = FileSystemRequestSender.BuildBrowseSpecifier(platformId, ConfigFilePath);
                            specifier.VerificationType = RequestDeliveryVerificationType.FullAck;
                            specifier.DeliveryType = RequestDeliveryType.Reliable;

                            var operation = _fileSystemRequestSender.BeginRequest(specifier, null, null);
                            var resultOfOperation = _fileSystemRequestSender.EndRequest(operation);

                            //find out names of all the .hcf files uploaded on the trex device
                            List<string> hcfFilesInSdmemory = resultOfOperation.TopicResultData.Data.Items.Where(
                                ldtItem => ldtItem.Type == LdtItemType.File).Select(
                                    ldtFile => Path.GetFileName(ldtFile.Path)).ToList();

                            // The local TOC is read only after the transfer has succeeded, so the
                            // list reflects what the device holds.
                            var fourThousandTocEntryXml = new ConfigToc(_localTrexTocDestination, false);
                            List<IConfigTocEntry> fourThousandTocEntryList = fourThousandTocEntryXml.Get();
                            // Entries with no matching file on the device are left out of the
                            // result but are not removed from the TOC.
                            foreach (IConfigTocEntry listEntry in fourThousandTocEntryList)
                            {
                                //matching the toc entries with .hcf file names returned from the browse function and generating toc entries for trex deviceconfigs
                                foreach (string trexFile in hcfFilesInSdmemory)
                                {
                                    // A TOC entry is returned only when a file with the same base
                                    // name exists on the device. An entry matching several files,
                                    // such as the same name with different extensions, is added
                                    // once per match.
                                    if (listEntry.Name.Equals(Path.GetFileNameWithoutExtension(trexFile), StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        listOftocFromTrexDevice.Add(listEntry);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error(string.Format("Error reading device configs for platform ({0}). {1}", platformId, exception.Message + exception.StackTrace));
                // On error, any entries collected before the failure are still returned.
                return listOftocFromTrexDevice;
            }
            return listOftocFromTrexDevice;
        }

        /// <summary>
        /// Deletes the config from the device.
        /// </summary>
        /// <param name="platformId">The platformId of Trex Device.</param>
        /// <param name="configName">Name of the config to be deleted.</param>
        /// <returns>
        /// True if the config is deleted successfully.
        /// </returns>
        public bool DeleteConfig(string platformId, string configName)
        {
            bool deleteSucceeded = false;
            try
            {
                if ((_fileSystemRequestSender != null) && (!string.IsNullOrEmpty(platformId)))
                {
                    var operation = false;
                    lock (_configTocFileLock)
                    {
                        //file must be deleted from the devconfig\trex folder on the trex device
                        //remove .hcf file extension from configname to find the config to delete
                        //since .hcf file will be deleted from the device, file to delete needs to be fetched from
                        //the toc file stored on the pc
                        var latestToc = new ConfigToc(_localTrexTocDestination, false);
                        // The config is looked up in the local TOC by its name without the hcf
                        // extension. This relies on ReadDeviceConfigs having already fetched the
                        // device's TOC to the local folder.
                        var deletedConfig = latestToc.Get(configName.Replace(Resources.hcfConfigEx, ""));
                        if ((deletedConfig != null) && (!string.IsNullOrEmpty(deletedConfig.Name))
                            && (latestToc.Delete(configName.Replace(Resources.hcfConfigEx, ""))))
                        {
                            var localFilePath = Path.Combine(_localTrexTocDestination, ConfigTocFileName);
                            // The edited TOC is pushed to the device before the config file itself
                            // is deleted.
                            operation = SendFileTransferRequestToDevice(platformId, localFilePath);
                        }
                    }
                    // The config file is deleted only after the updated TOC reached the device. If
                    // the push fails, the file stays on the device but the local TOC no longer
                    // lists it.
                    if (operation) //if the toc file is successfully updated on the trex device
                    {
                        // Success is reported once the delete request is sent. The deletion itself
                        // finishes asynchronously and its outcome is not checked.
                        deleteSucceeded = true;
                        var devicePath = Path.Combine(ConfigFilePath, configName);
                        var ldtItem = new LdtItem(LdtItemType.File, devicePath);
                        var specifier = FileSystemRequestSender.BuildDeleteItemSpecifier(platformId, ldtItem);
                        specifier.VerificationType = RequestDeliveryVerificationType.FullAck;
                        specifier.DeliveryType = RequestDeliveryType.Reliable;

                        _fileSystemRequestSender.BeginRequest(specifier, ao =>
                        {
                            _fileSystemRequestSender.EndRequest(ao); 
                        }, null);
                    }
                }
            }
            catch (TimeoutException)
            {
                // A timeout returns false without logging.
                deleteSucceeded = false;
            }
            catch (Exception exception)
            {
                _logger.Error("Error trying to delete config ({0}) from ({1}). {2}", configName, platformId, exception.Message + exception.StackTrace);
                deleteSucceeded = false;
            }
            return deleteSucceeded;
        }

        /// <summary>
        /// Does all the steps to add a new config to the device
        /// </summary>
        /// <param name="platformId">The platformId of Trex Device.</param>
        /// <param name="tocEntry">The toc entry.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>true if the updated toc reached the device.</returns>
        public bool UpdateTocForAdd(string platformId, IConfigTocEntry tocEntry, string fileName)
        {
            try
            {
                lock (_configTocFileLock)
                {
                    //reading the local toc file, adding new config to the file and then pushing the updated file to the device
                    var fourThousandTocEntryXml = new ConfigToc(_localTrexTocDestination, false);
                    IConfigTocEntry tocEntryStored = null;
                    try
                    {
                        // A lookup failure is treated the same as "not found", so a new entry is
                        // added.
                        tocEntryStored = fourThousandTocEntryXml.Get(tocEntry.Name);
                    }
                    catch (Exception)
                    {

                    }

                    //when no config with same name exists in the device sdmemory's hart folder, simply add a new entry to toc file
                    if (tocEntryStored == null)
                    {
                        // The entry is added only to the local TOC here. It reaches the device
                        // when the file is pushed below.
                        fourThousandTocEntryXml.Add(tocEntry, false);
                    }
                    else if (fileName != null) //when upload device config is done after a user edits a device config
                    {
                        //add a new entry and change the codename attribute also
                        IConfigTocEntry entryNew = new ConfigTocEntry
                        {
                            DateModified = tocEntryStored.DateModified,
                            Descriptor = tocEntryStored.Descriptor,
                            DevRev = tocEntryStored.DevRev,
                            DevType = tocEntryStored.DevType,
                            DevTypeNum = tocEntryStored.DevTypeNum,
                            Kind = tocEntryStored.Kind,
                            MfgId = tocEntryStored.MfgId,
                            MfgIdNum = tocEntryStored.MfgIdNum,
                            Tag = tocEntryStored.Tag,
                            DevId = tocEntryStored.DevId,                            
                            ProtocolRev = tocEntryStored.ProtocolRev,
                            //changing the codename attribute to the new config's name
                            Name = fileName.Replace(Resources.hcfConfigEx, "")
                        };
                        // The new entry copies the stored entry's metadata under the new file
                        // name, and the old entry is kept.
                        fourThousandTocEntryXml.Add(entryNew, false);
                    }
                    else //when upload device config is done after a config file is read only from the device and then uploaded
                    {
                        //when a config file is read from qa and uploaded to 4K, need to update the entry of that config in the toc
                        fourThousandTocEntryXml.Update(tocEntryStored.Name, tocEntry, false);
                    }
                    var localFilePath = Path.Combine(_localTrexTocDestination, ConfigTocFileName);
                    // A failed push leaves the device TOC out of step with the local one, and is
                    // reported to the caller.
                    return SendFileTransferRequestToDevice(platformId, localFilePath);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(string.Format("Error trying to update toc for add for config ({0}) for platform ({1}). {2}", fileName,
                    platformId, exception.Message + exception.StackTrace));
                return false;
            }
        }

        /// <summary>
        /// Transfers a device config from the device to PC.
        /// </summary>
        /// <param name="platformId">The platformId of Trex Device.</param>
        /// <param name="fileName">hcf file name to be transferred</param>
        /// <param name="destinationPath">path where the files will be transferred</param>
        /// <returns>true if the transfer is successful</returns>
        public bool TransferFileToPc(string platformId, string fileName, string destinationPath)
        {
            bool retVal = false;
            if ((_transferRequestSender != null) && (!string.IsNullOrEmpty(platformId)))
            {
                // This produces a doubled separator before the file name, because ConfigFilePath
                // already ends in a backslash.
                var tempSourcePath = @"\sdmemory\devconfig\hart\" + @"\" + fileName;
                var requestSpecifier = LargeDataTransferSpecifierBuilder.Build(tempSourcePath, platformId, PlatformManager.LocalPlatformName, destinationPath);
                requestSpecifier.VerificationType = RequestDeliveryVerificationType.FullAck;
                // Unlike the other public methods, exceptions from the transfer are not caught
                // here and reach the caller.
                var ldt = _transferRequestSender.BeginTransfer(requestSpecifier, null, null);
                var result = _transferRequestSender.EndTransfer(ldt);
                retVal = result.Status.IsSuccessful;
                if (!result.Status.IsSuccessful)
                {
                    _logger.Error(@"File transfer failed for file ""{0}"". State: {1}", fileName, result.TransferState);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Transfers a device config from PC to device.
        /// </summary>
        /// <param name="platformId">The platformId of Trex Device.</param>
        /// <param name="fileName">hcf file name to be transferred</param>
        /// <returns>true if the transfer is successful</returns>
        public bool TransferFileToDevice(string platformId, string fileName)
        {
            // No check is made that a transfer sender exists, so exceptions from the transfer
            // propagate to the caller.
            return SendFileTransferRequestToDevice(platformId, fileName);
        }

        /// <summary>
        /// Sends files to Trex device.
        /// </summary>
        /// <param name="platformId">The platform id.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>True if file is transferred successfully.</returns>
        private bool SendFileTransferRequestToDevice(string platformId, string fileName)
        {
            bool retVal = false;
            if (!string.IsNullOrEmpty(platformId))
            {
                // fileName is a local PC path. The file keeps its name and lands in the device
                // config folder.
                var requestSpecifier = LargeDataTransferSpecifierBuilder.Build(fileName, PlatformManager.LocalPlatformName, platformId, ConfigFilePath);
                requestSpecifier.VerificationType = RequestDeliveryVerificationType.FullAck;
                requestSpecifier.DeliveryType = RequestDeliveryType.Reliable;
                var ldt = _transferRequestSender.BeginTransfer(requestSpecifier, null, null);
                var result = _transferRequestSender.EndTransfer(ldt);
                if (!result.Status.IsSuccessful)
                {
                    _logger.Error(@"Transfer of file {0} failed! Transfer state: {1}", fileName, result.TransferState);
                }
                else
                {
                    retVal = true;
                }
            }
            return retVal;
        }

         /// <summary>
         /// This is thread safe function should be called when State of Mmf has been changed.
         /// </summary>
        private void OnConnectedPlatformsListChanged(object sender, EventArgs args)
        {
            // Each notification gets its own thread, so several workers can run at the same time.
            // The mutex is what serialises their access to _devices.
            Thread thread = new Thread(new ThreadStart(ConnectedPlatformsListWorker));
            thread.Start();
        }

        private void ConnectedPlatformsListWorker()
        {
            bool ownsLock = false;
            try
            {
                List<Platform> newDevices = GetConnectedTrexList();
                // The connected list is read before taking the mutex, so the slow platform query
                // does not hold the lock. If two workers run at once, the later one to take the
                // mutex may compare against a list that is already current.
                _deviceLock.WaitOne();
                ownsLock = true;
                // Disconnection is matched by Id only, so a device still present with changed
                // connection types is not counted as disconnected.
                List<Platform> disconnectedDevices = _devices.Except(newDevices, new PlatformDisconnectedComparer()).ToList();
                // Connection is matched by Id plus the combined connection types, so a known
                // device whose connection types change is reported as newly connected.
                List<Platform> connectedDevices = newDevices.Except(_devices, new PlatformConnectedComparer()).ToList();         
                if (connectedDevices.Any() || disconnectedDevices.Any())
                {
                    _devices = newDevices;
                    var finalListOfDevice = new List<string>();
                    foreach (Platform device in _devices)
                    {
                        finalListOfDevice.Add(device.Id.Id);
                    }
                    // The mutex is released before raising the event so handlers can call
                    // GetAllConnectedDevices without blocking on it.
                    _deviceLock.ReleaseMutex();
                    ownsLock = false;
                    var handler = ConnectedPlatformsListChanged;
                    if (handler != null)
                    {
                        // The second argument is true when at least one device was added, even if
                        // others were removed in the same change.
                        handler(this, new ConnectedPlatformsListChangedEventArgs(finalListOfDevice, connectedDevices.Any()));
                    }
                }
                else
                {
                    _deviceLock.ReleaseMutex();
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message + exception.StackTrace);
                if (ownsLock)
                {
                    _deviceLock.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Gets the connected trex list.
        /// </summary>
        /// <returns>List of connected Trex.</returns>
        private List<Platform> GetConnectedTrexList()
        {
            var listOfConnectedDevice = _connectedPlatforms.GetConnectedPlatforms();

            // Only network devices are kept. They must have at least one connection type, no None
            // type, and must not be reachable only through Local_MMF. The result is sorted by Id
            // so callers get a stable order.
            var finalListOfDevice = listOfConnectedDevice.Where(device => ((device.PlatformType == PlatformType.NetworkDevice)
                && (device.AvailableConnectionTypes.Any()) && (!device.AvailableConnectionTypes.Contains(ConnectionType.None))
                    && !((device.AvailableConnectionTypes.Count() == 1) && device.AvailableConnectionTypes.Contains(ConnectionType.Local_MMF)))).OrderBy(device => device.Id.Id).ToList();
            return finalListOfDevice;
        }
        

        #region Device Lock
        //
        //  This lock guards access to the _devices variable.
        //
        private readonly Mutex _deviceLock = new Mutex();
        #endregion

        /// <summary>
        /// Compares the platforms connected added to the list
        /// </summary>
        private class PlatformConnectedComparer : IEqualityComparer<Platform>
        {
            /// <summary>
            /// Determines whether the specified platforms are equal.
            /// </summary>
            /// <param name="x">First platform.</param>
            /// <param name="y">Second platform.</param>
            /// <returns>True if the platforms are equal in Name and List of connection type</returns>
            public bool Equals(Platform x, Platform y)
            {
                //Check whether the compared objects reference the same data.
                if (ReferenceEquals(x, y))
                {
                    return true;
                }
                //Check whether any of the compared objects is null.
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }
                if (x.Id.Id.Equals(y.Id.Id))
                {
                    ConnectionType presentConnection = ConcatenateEnumList(x.AvailableConnectionTypes.ToList());
                    ConnectionType futureConnection = ConcatenateEnumList(y.AvailableConnectionTypes.ToList());
                    if (presentConnection.Equals(futureConnection))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Gets the hash code of the platform
            /// </summary>
            /// <param name="obj">The platform.</param>
            /// <returns>The hash code</returns>
            public int GetHashCode(Platform obj)
            {
                if (ReferenceEquals(obj, null))
                {
                    return 0;
                }
                // The hash uses Id only, which stays consistent with Equals, because equal
                // platforms always share an Id.
                return obj.Id.Id.GetHashCode();

            }

            /// <summary>
            /// Concatenate list of connectiontypes
            /// </summary>
            /// <param name="connections">The connection.</param>
            /// <returns>The actual connection</returns>
            ConnectionType ConcatenateEnumList(List<ConnectionType> connections)
            {
                // This throws on an empty list. A platform whose AvailableConnectionTypes is empty
                // would make Equals throw from inside Except.
                ConnectionType enumList = connections[0];                
                for (int i = 1; i < connections.Count; i++)
                {
                    // The types are ORed into one value, so order and duplicates do not matter.
                    // For example, [A, B] and [B, A, A] give the same result.
                    enumList |= connections[i];
                }
                return enumList;
            }
        }

        /// <summary>
        /// Compares the platforms disconnected and removes the platform from list
        /// </summary>
        private class PlatformDisconnectedComparer : IEqualityComparer<Platform>
        {
            /// <summary>
            /// Determines whether the specified platforms are equal.
            /// </summary>
            /// <param name="x">First platform.</param>
            /// <param name="y">Second platform.</param>
            /// <returns>True if the platforms are equal in Name and List of connection type</returns>
            public bool Equals(Platform x, Platform y)
            {
                //Check whether the compared objects reference the same data.
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                //Check whether any of the compared objects is null.
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }

                return (x.Id.Id.Equals(y.Id.Id));
            }

            /// <summary>
            /// Gets the hash code of the platform
            /// </summary>
            /// <param name="obj">The platform.</param>
            /// <returns>The hash code</returns>
            public int GetHashCode(Platform obj)
            {
                if (ReferenceEquals(obj, null))
                {
                    return 0;
                }
                return obj.Id.Id.GetHashCode();

            }
        }
    }
}
