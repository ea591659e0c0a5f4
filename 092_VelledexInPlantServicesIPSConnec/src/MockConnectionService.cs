/*
 * Builds a list of platforms from files in a configured directory, and raises an event when a
 * watcher sees matching files there appear, disappear or get renamed. The constructor reads the
 * directory path from user settings, then starts the watcher, creating the directory first if it
 * is missing. Both watcher handlers rebuild the list through GetConnectedPlatformsAsync and pass
 * the result to subscribers. Each top-level file names a platform, and an optional subdirectory
 * with the same name holds files whose names select its connection types.
 */
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.InPlant.Common.Configurations;

namespace Velledex.InPlant.Services.IPS.ConnectionService.Mock
{
    public class MockConnectionService : IConnectionService
    {
        public event EventHandler<IEnumerable<PlatformInformation>> CsConnectedPlatformsListChanged;
        /// <summary>
        /// Static, so every instance shares one list; GetConnectedPlatformsAsync clears and refills
        /// it, and the handlers replace it with a copy.
        /// </summary>
        private static List<PlatformInformation> _platformList = new List<PlatformInformation>();
        private readonly ISettings _settings = new AppConfigSettings(Configuration.User);
        private readonly string _platformDirectoryName;

        public MockConnectionService()
        {
            // Must run before CreateFileWatcher, which uses this path as the watched directory.
            _platformDirectoryName = _settings.GetValue("PlatformRegistrationFileRepository");
            CreateFileWatcher();
        }
        private void CreateFileWatcher()
        {
            var fileWatcher = new FileSystemWatcher();
            if (!Directory.Exists(_platformDirectoryName))
            {
                Directory.CreateDirectory(_platformDirectoryName);
            }
            //Set the Path to Watch
            fileWatcher.Path = _platformDirectoryName;
            // Only names that begin with 2 and end in .xml raise events, although
            // GetConnectedPlatformsAsync reads every file in the directory.
            fileWatcher.Filter = "2*.xml";
            fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
            //Register Handlers
            fileWatcher.Changed += OnChanged;
            fileWatcher.Created += OnChanged;
            fileWatcher.Deleted += OnChanged;
            fileWatcher.Renamed += OnRenamed;
            //Begin Watching
            fileWatcher.EnableRaisingEvents = true;
        }
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            // The list is rebuilt from disk rather than patched from the event arguments, and
            // subscribers receive it with a null sender.
            _platformList = GetConnectedPlatformsAsync().ToList();
            if (CsConnectedPlatformsListChanged != null) CsConnectedPlatformsListChanged(null, _platformList);
        }
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Same rebuild as OnRenamed, for created, changed and deleted entries.
            _platformList = GetConnectedPlatformsAsync().ToList();
            if (CsConnectedPlatformsListChanged != null) CsConnectedPlatformsListChanged(null, _platformList);
        }
        public IEnumerable<PlatformInformation> GetConnectedPlatformsAsync()
        {
            // Clearing first means a call returns only what is on disk now, and the returned
            // object is this shared list itself.
            _platformList.Clear();
            foreach (var filePath in Directory.EnumerateFiles(_platformDirectoryName))
            {
                // For a file X.xml, the connection types are looked up in the subdirectory X
                // beside it.
                var directoryName = Path.Combine(_platformDirectoryName, Path.GetFileNameWithoutExtension(filePath));
                var ctypes = new List<ConnectionType>();
                if (Directory.Exists(directoryName))
                {
                    if (Directory.EnumerateFiles(directoryName).Any())
                    {
                        foreach (var file in Directory.EnumerateFiles(directoryName))
                        {
                            // Only the file name without its extension counts, and it is compared
                            // through ToUpper, so usb.txt and USB.cfg both add Usb. Unknown names
                            // add nothing, so a folder holding only unknown files yields an empty
                            // type list.
                            var connectionName = Path.GetFileNameWithoutExtension(file);
                            if (connectionName == null)
                            {
                                continue;
                            }
                            switch (connectionName.ToUpper())
                            {
                                case "USB":
                                    ctypes.Add(ConnectionType.Usb);
                                    break;
                                case "SERIAL":
                                    ctypes.Add(ConnectionType.Serial);
                                    break;
                                case "TCPETHERNET":
                                    ctypes.Add(ConnectionType.TcpEthernet);
                                    break;
                                case "TCPWIFI":
                                    ctypes.Add(ConnectionType.TcpWiFi);
                                    break;
                                case "TCPCELLULAR":
                                    ctypes.Add(ConnectionType.TcpCellular);
                                    break;
                                case "TCPBLUETOOTH":
                                    ctypes.Add(ConnectionType.TcpBluetooth);
                                    break;
                                case "ANY":
                                    ctypes.Add(ConnectionType.Any);
                                    break;
                                case "NONE":
                                    ctypes.Add(ConnectionType.None);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // A missing or empty subdirectory defaults to a single Usb connection.
                        ctypes.Add(ConnectionType.Usb);
                    }
                }
                else
                {
                    ctypes.Add(ConnectionType.Usb);
                }
                // The identifier is the file name without its extension, with every 2101 replaced
                // by Trex; for example, 2101A.xml becomes TrexA.
                _platformList.Add(new PlatformInformation(new PlatformIdentifier(Path.GetFileNameWithoutExtension(filePath).Replace("2101", "Trex")), ctypes));
            }

            return _platformList;
        }
    }
}
