/*
 * Reads DD files from a folder tree under Ddrootpath and turns what it finds into DdDictionary and
 * DdDevice objects that list the file names. Device folders are found by protocol, manufacturer id
 * and device type through Constants. Within a device folder each file name starts with two hex
 * digits of device revision and two of DD revision, and the reader groups files by that
 * four-character prefix. For FoundationFieldbus it also adds one .cff file. Manufacturer and
 * device names come from a .devinfo XML file named after the first DD file, through ReadNames.
 * Each call reads the file system again, and nothing is cached between calls.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceCommon;
using Constants = Velledex.Dragon.DevicePackageSupport.DdDeviceCommon.Constants;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;

#endregion

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceData
{
    /// <summary>
    /// The only state is the root path, so one instance can serve any number of reads.
    /// </summary>
    public class DdFileSystemReader : IDdFileSystemReader
    {
        #region Constructors and Destructors

        /// <summary>
        /// The path is stored unchecked; a null or missing root only fails once a method builds a
        /// DirectoryInfo from it.
        /// </summary>
        public DdFileSystemReader(string ddrootpath)
        {
            Ddrootpath = ddrootpath;
        }

        #endregion

        #region Public Properties

        public string Ddrootpath { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The dictionary name only labels the result and plays no part in finding files; every
        /// file in the protocol's dictionary folder is listed.
        /// </summary>
        public DdDictionary GetDdDictionary(DdProtocol protocol, string dictionaryName)
        {
            var directory = new DirectoryInfo(Ddrootpath);
            DdDictionary ddDictionary = null;

            string ddPathName = Constants.ProtocolDirectoryName(protocol);
            // The protocol folder name is used as a search pattern, and only the first match is
            // read; if nothing matches, indexing the empty list throws
            // ArgumentOutOfRangeException.
            var deviceDirectories = new List<DirectoryInfo>(directory.GetDirectories(ddPathName));
            FileInfo[] finfo = deviceDirectories[0].GetFiles("*");
            var ddFilesofDicitionary = new List<DdFile>();
            foreach (FileInfo fileinfo in finfo)
            {
                ddFilesofDicitionary.Add(new DdFile(fileinfo.Name));
            }

            ddDictionary = new DdDictionary(protocol, dictionaryName, new DdFiles(ddFilesofDicitionary));

            return ddDictionary;
        }

        /// <summary>
        /// Returns null when the device folder does not exist; otherwise it returns a device with
        /// the files of the highest DD revision found for the given device revision.
        /// </summary>
        public DdDevice GetDdDeviceWithLatestDdRevision
            (DdProtocol protocol, ulong manufacturerId, ulong deviceType, ulong deviceRevision)
        {
            DdDevice ddDevice = null;
            string deviceDirectoryPath = Constants.DeviceDirectoryPath(
                Ddrootpath, protocol, manufacturerId, deviceType);
            // With device revision 3, HART gives "03??.*", which matches only names with exactly
            // two characters between the revision and the first dot; FoundationFieldbus gives
            // "03*.*", which matches any name starting with 03.
            string searchPatternFileFilter = protocol == DdProtocol.HART
                                                 ? String.Format("{0:x2}??.*", deviceRevision)
                                                 : String.Format("{0:x2}*.*", deviceRevision);

            if (Directory.Exists(deviceDirectoryPath))
            {
                DirectoryInfo directory = new DirectoryInfo(deviceDirectoryPath);
                FileInfo[] finfo = directory.GetFiles(searchPatternFileFilter);

                // Stays 0 when no matching non-.cff file exists, so the later search then uses DD
                // revision 00.
                UInt64 maxddRev = 0x0000U;
                bool isManufacturerCompliant = false;

                // .cff files are left out here because they are added separately below and must
                // not decide the revision.
                foreach (FileInfo info in
                    finfo.Where(info => info.Extension != ".cff"))
                {
                    // Characters 2 and 3 of the name are parsed as hex: "0305.fm8" gives DD
                    // revision 5. A name shorter than four characters or with non-hex digits there
                    // throws.
                    UInt64 ddRev = Convert.ToUInt32(info.Name.Substring(2, 2), 16);
                    if (maxddRev < ddRev)
                    {
                        maxddRev = ddRev;
                    }
                }

                // Device revision 3 with maximum DD revision 5 gives "0305.*", which picks only
                // the files of the newest DD revision.
                string lastestDdRevisionFiles = string.Format("{0:x2}{1:x2}.*", deviceRevision, maxddRev);
                finfo = directory.GetFiles(lastestDdRevisionFiles);

                var ddFilesofDevice = new List<DdFile>();

                foreach (FileInfo fileinfo in finfo)
                {
                    ddFilesofDevice.Add(new DdFile(fileinfo.Name));

                    // The test covers the whole name including its extension, so any
                    // FoundationFieldbus file whose name ends in "5" sets the flag.
                    if (protocol == DdProtocol.FoundationFieldbus && fileinfo.Name.EndsWith("5"))
                    {
                        isManufacturerCompliant = true;
                    }
                }

                if (protocol == DdProtocol.FoundationFieldbus)
                {
                    // When the flag is set, the .cff must match both revisions; otherwise any .cff
                    // for the device revision is accepted. The first entry GetFiles returns is
                    // used, and an empty result throws IndexOutOfRangeException.
                    var cffPath = isManufacturerCompliant
                                      ? String.Format("{0:x2}{1:x2}*.cff", deviceRevision, maxddRev)
                                      : String.Format("{0:x2}*.cff", deviceRevision);
                    ddFilesofDevice.Add(new DdFile(directory.GetFiles(cffPath)[0].Name));
                }

                var ddFilesDevice = new DdFiles(ddFilesofDevice);
                // The name of the first listed file without its extension, e.g. "0305", is the
                // base name ReadNames uses to look for "0305.devinfo" in the same folder.
                string ddName = DetermineDdName(ddFilesDevice);

                string deviceName;
                string manufacturerName = ReadNames(deviceDirectoryPath, ddName, out deviceName);

                ddDevice = new DdDevice(
                    protocol, manufacturerId, deviceType, deviceRevision, ddFilesDevice, manufacturerName, deviceName);
                // The DD revision is set after construction because the constructor takes no DD
                // revision.
                ddDevice.DdRevision = maxddRev;

                return ddDevice;
            }

            return null;
        }

        /// <summary>
        /// Get All dd Devices for a protocol
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns>List of DD Devices</returns>
        public List<DdDevice> GetDdDevices(DdProtocol protocol)
        {
            // Unlike GetDdDeviceWithLatestDdRevision, this lists one device for every device
            // revision and DD revision pair found, not only the latest.
            var ddDevices = new List<DdDevice>();

            string protocoldictionaryDirectoryPath = Constants.ProtocolDictionaryDirectoryPath(Ddrootpath, protocol);
            var protocolDictionaryDirectory = new DirectoryInfo(protocoldictionaryDirectoryPath);

            // Each subfolder is taken as a manufacturer and each of its subfolders as a device
            // type. Both names are parsed as hex below, so a non-hex folder name throws
            // FormatException and ends the whole listing.
            DirectoryInfo[] manufacturerDirs = protocolDictionaryDirectory.GetDirectories("*");
            foreach (DirectoryInfo nextManDir in manufacturerDirs)
            {
                DirectoryInfo[] deviceTypeDires = nextManDir.GetDirectories("*");

                foreach (DirectoryInfo nextDeviceTypeDir in deviceTypeDires)
                {
                    // The dictionary is created anew for each device type folder, so the prefixes
                    // are only compared within one folder.
                    var conflictResolver = new Dictionary<string, DdDevice>(); // Dirty: needed in FF-Case, detect different ddrevision for one devicerevision

                    foreach (FileInfo nextFileInDeviceTypeDir in nextDeviceTypeDir.GetFiles("*"))
                    {
                        // A file whose four-character prefix was already handled is skipped,
                        // because the inner search below already collected all files with that
                        // prefix; .cff files never start a group.
                        if (conflictResolver.ContainsKey(nextFileInDeviceTypeDir.Name.Substring(0, 4)) == false
                            && nextFileInDeviceTypeDir.Extension != ".cff")
                        {
                            string devRevAndDdRev = nextFileInDeviceTypeDir.Name.Substring(0, 4);
                            string devRev = nextFileInDeviceTypeDir.Name.Substring(0, 2);
                            string ddRev = nextFileInDeviceTypeDir.Name.Substring(2, 2);

                            bool isManufacturerCompliant = false;
                            // For "0305.fm8" this gives "0305.*", which gathers every file of that
                            // revision pair.
                            string searchPatternForDuplicates = string.Format("{0}.*", devRevAndDdRev);
                            var ddfilesofdeviceList = new List<DdFile>();
                            foreach (FileInfo nextFileInsideDirectory in nextDeviceTypeDir.GetFiles(searchPatternForDuplicates))
                            {
                                ddfilesofdeviceList.Add(new DdFile(nextFileInsideDirectory.Name));
                                if (protocol == DdProtocol.FoundationFieldbus && nextFileInsideDirectory.Name.EndsWith("5"))
                                {
                                    isManufacturerCompliant = true;
                                }
                            }

                            if (protocol == DdProtocol.FoundationFieldbus)
                            {
                                // Same .cff rule as for the latest-revision lookup: match on
                                // "0305" when the flag is set, otherwise on "03".
                                var cffPath = isManufacturerCompliant
                                                  ? String.Format("{0}*.cff", devRevAndDdRev)
                                                  : String.Format("{0}*.cff", devRev);
                                ddfilesofdeviceList.Add(new DdFile(nextDeviceTypeDir.GetFiles(cffPath)[0].Name));
                            }

                            var ddfilesOfDevice = new DdFiles(ddfilesofdeviceList);
                            string ddName = DetermineDdName(ddfilesOfDevice);
                            string deviceName;

                            string manufacturerName = ReadNames(nextDeviceTypeDir.FullName, ddName, out deviceName);
                            // Folder names such as "00001a" and "002b" and the prefix "03" are
                            // read as hex numbers.
                            DdDevice ddDevice = new DdDevice(protocol,
                                Convert.ToUInt32(nextManDir.Name, 16),
                                Convert.ToUInt32(nextDeviceTypeDir.Name, 16),
                                Convert.ToUInt32(devRev, 16),
                                ddfilesOfDevice,
                                manufacturerName,
                                deviceName);
                            ddDevice.DdRevision = Convert.ToUInt32(ddRev, 16);
                            conflictResolver.Add(devRevAndDdRev, ddDevice);
                            ddDevices.Add(ddDevice);
                        }
                    }
                }
            }

            return ddDevices;
        }

        /// <summary>
        /// Returns null for an empty file set; otherwise it takes the first file in the set's
        /// order.
        /// </summary>
        private static string DetermineDdName(DdFiles ddFiles)
        {
            string ddName = null;
            if (ddFiles.Any())
            {
                ddName = Path.GetFileNameWithoutExtension(ddFiles.First().Filename);
            }

            return ddName;
        }

        /// <summary>
        /// Reads manufacturer name and device type name from file if present, fills in place holders otherwise.
        /// </summary>
        /// <param name="deviceDirectoryPath">The UNC path to the Devicename.</param>
        /// <param name="ddName">Name of the DD File.</param>
        /// <param name="deviceName">The name of the DD.</param>
        /// <returns>Manufacturer name is returned. devicename is an out parameter.</returns>
        private static string ReadNames(string deviceDirectoryPath, string ddName, out string deviceName)
        {
            // The placeholders remain when the .devinfo file is missing or lacks an element or its
            // Value attribute.
            string manufacturerName = "<NOT_AVAILABLE>";
            deviceName = "<NOT_AVAILABLE>";
            var finfo = new FileInfo(Path.ChangeExtension(Path.Combine(deviceDirectoryPath, ddName), ".devinfo"));

            if (finfo.Exists)
            {
                try
                {
                    using (StreamReader streamReader = finfo.OpenText())
                    {
                        XElement xml = XElement.Load(streamReader);

                        // The child elements are looked up in the root's own namespace, so a
                        // default xmlns on the root still matches.
                        XNamespace xmlns = xml.Name.Namespace;

                        XElement manufacturerElement = xml.Element(xmlns + "Manufacturer");

                        if (manufacturerElement != null)
                        {
                            XAttribute valueAttribute = manufacturerElement.Attribute("Value");
                            if (valueAttribute != null)
                            {
                                manufacturerName = valueAttribute.Value;
                            }
                        }

                        XElement deviceElement = xml.Element(xmlns + "Device");
                        if (deviceElement != null)
                        {
                            XAttribute valueAttribute = deviceElement.Attribute("Value");
                            if (valueAttribute != null)
                            {
                                deviceName = valueAttribute.Value;
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure while opening or parsing sets both names to this marker, even if
                    // one name had already been read.
                    manufacturerName = "<FAILED_TO_READ>";
                    deviceName = "<FAILED_TO_READ>";
                }
            }

            return manufacturerName;
        }

        /// <summary>
        /// Returns the full directory path to a DD Dictionary of a protocol.
        /// </summary>
        /// <param name="ddProtocol">Protocol to which the Dictionary belongs</param>
        /// <returns>Full path to the Dictionary</returns>
        /// <exception cref="ArgumentOutOfRangeException">The "ddProtocol" parameter is not a valid DdProtocol value.</exception>
        public string GetDdDictionaryFilePath(DdProtocol ddProtocol)
        {
            // Dictionaries live directly in the protocol folder, so this is the same path as
            // GetDdProtocolFilePath.
            return GetDdProtocolFilePath(ddProtocol);
        }

        /// <summary>
        /// Returns the full directory path to a Device.
        /// </summary>
        /// <param name="ddDevice">Device for which the full path should be returned.</param>
        /// <returns>Full path to the Device.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The "ddDevice" parameter is not a valid DdProtocol value.</exception>
        public string GetDdDeviceFilePath(DdDevice ddDevice)
        {
            string pathToDdDictionary = GetDdProtocolFilePath(ddDevice.Protocol);

            if (!pathToDdDictionary.EndsWith(string.Format("{0}", Path.DirectorySeparatorChar)))
            {
                pathToDdDictionary += string.Format("{0}", Path.DirectorySeparatorChar);
            }

            switch (ddDevice.Protocol)
            {
                case DdProtocol.HART:
                    // Manufacturer 0x1A and device type 0x2B give "00001a\002b", appended to the
                    // protocol path with a fixed backslash.
                    pathToDdDictionary += string.Format(@"{0:x6}\{1:x4}", ddDevice.ManufacturerId, ddDevice.DeviceType);

                    break;

                case DdProtocol.FoundationFieldbus:
                    // The FF type is four-digit hex as well, as the writer names the folder.
                    pathToDdDictionary += string.Format(@"{0:x6}\{1:x4}", ddDevice.ManufacturerId, ddDevice.DeviceType);

                    break;

                default:
                    // Only HART and FoundationFieldbus have a folder layout; any other value
                    // throws here.
                    throw new ArgumentOutOfRangeException("ddDevice.Protocol");
            }

            return pathToDdDictionary;
        }

        /// <summary>
        /// Returns the full directory path to a Protocol.
        /// </summary>
        /// <param name="ddProtocol">Protocol that should be searched in the dd root directory.</param>
        /// <returns>Directory that contains all files for the protocol</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">The ddProtocol parameter is an invalid or unknown value.</exception>
        public string GetDdProtocolFilePath(DdProtocol ddProtocol)
        {
            // A backslash is inserted only if the root does not already end in one: "C:\DD" and
            // "C:\DD\" both give "C:\DD\HART".
            string seperator = ("\\");
            if (Ddrootpath.EndsWith("\\"))
            {
                seperator = ("");
            }
            switch (ddProtocol)
            {
                case DdProtocol.HART:
                    return string.Format(@"{0}{1}HART", Ddrootpath, seperator);
                case DdProtocol.FoundationFieldbus:
                    return string.Format(@"{0}{1}FF", Ddrootpath, seperator);
                default:
                    throw new ArgumentOutOfRangeException("ddProtocol");
            }
        }

        #endregion
    }
}
