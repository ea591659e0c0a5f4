using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DdImportService.Middle;
using Velledex.InPlant.Services.IPS.DdImportService.Models;
using Velledex.InPlant.Services.IPS.DdImportService.Repository;

namespace Velledex.InPlant.Services.IPS.DdImportService.Top
{
    /// <summary>
    /// The DD import service: device information from DD files or an FDI package, manufacturer
    /// names from the manufacturer table the ManufacturerIdTable setting names, and DD content
    /// packages built by the DevicePackageManager.
    /// </summary>
    public class DdImportService : IDdImportService
    {
        private readonly ManufacturerTableProvider _manufacturers =
            new ManufacturerTableProvider(new AppConfigSettings(Configuration.User).GetValue("ManufacturerIdTable"));

        public Status ImportDd(DeviceInfo deviceInfo, string outputDirectory, List<string> serialNumbers)
        {
            try
            {
                if (!deviceInfo.IsDictionary)
                {
                    FIleIdentifier.ValidateDdFiles(deviceInfo.DdFiles, deviceInfo.Protocol);
                    // The package manager takes hexadecimal identifiers.
                    if (!deviceInfo.IsHexadecimal)
                    {
                        deviceInfo.ManufacturerId = ToHex(deviceInfo.ManufacturerId, 6);
                        deviceInfo.DeviceType = ToHex(deviceInfo.DeviceType, 4);
                        deviceInfo.DeviceRevision = ToHex(deviceInfo.DeviceRevision, 2);
                        deviceInfo.DdRevision = ToHex(deviceInfo.DdRevision, 2);
                        deviceInfo.IsHexadecimal = true;
                    }
                }

                Directory.CreateDirectory(outputDirectory);
                if (deviceInfo.IsDictionary)
                {
                    DevicePackageManager.SaveDictionaryCms(deviceInfo, outputDirectory, serialNumbers);
                }
                else
                {
                    DevicePackageManager.SaveDeviceCms(deviceInfo, outputDirectory, serialNumbers);
                }

                return new Status(outputDirectory, StatusType.Success, true);
            }
            catch (Exception exception)
            {
                return new Status(exception, StatusType.Failure, false);
            }
        }

        public DeviceInfo GetDeviceInfo(List<string> files)
        {
            var dictionaryFile = files.FirstOrDefault(FIleIdentifier.IdentifyDevice);
            var deviceInfo = PathExtractor.GetDeviceInfo(dictionaryFile ?? files.FirstOrDefault());
            if (dictionaryFile != null)
            {
                deviceInfo = new DeviceInfo
                {
                    DictionaryName = Path.GetFileNameWithoutExtension(dictionaryFile),
                    IsDictionary = true,
                    Protocol = deviceInfo.Protocol
                };
            }
            else if (deviceInfo.ManufacturerId != null)
            {
                deviceInfo.ManufacturerName = _manufacturers.GetManufacturerName(deviceInfo.ManufacturerId);
            }

            deviceInfo.IsHexadecimal = true;
            deviceInfo.DdFiles = files;
            return deviceInfo;
        }

        public Dictionary<string, string> GetManufacturerList(string protocol)
        {
            return _manufacturers.GetManufacturers(protocol);
        }

        /// <summary>
        /// Extracts the package's EDD and attachment files below DdImportFdi in the temp folder and
        /// reads the device from its catalog; a FOUNDATION fieldbus device also gets the
        /// attachments' capability (CFF) files.
        /// </summary>
        public Status GetInfoFromFdi(string path)
        {
            try
            {
                var root = Path.Combine(Path.GetTempPath(), FdiConstants.FdiRootExtractPath);
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }

                var eddFolder = Path.Combine(root, FdiConstants.FdiDeviceExtractPath.Replace('\\', Path.DirectorySeparatorChar));
                var attachmentFolder = Path.Combine(root, FdiConstants.AttachmentExtractPath.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(eddFolder);
                Directory.CreateDirectory(attachmentFolder);
                string catalog = null;
                var eddFiles = new List<string>();
                var cffFiles = new List<string>();
                using (var archive = ZipFile.OpenRead(path))
                {
                    foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                    {
                        var entryPath = "/" + entry.FullName.Replace('\\', '/').ToUpper();
                        if (entry.Name.ToUpper() == FdiConstants.CatalogFile)
                        {
                            using (var reader = new StreamReader(entry.Open()))
                            {
                                catalog = reader.ReadToEnd();
                            }
                        }
                        else if (entryPath.Contains(FdiConstants.EddFolder))
                        {
                            eddFiles.Add(Extract(entry, eddFolder));
                        }
                        else if (entryPath.Contains(FdiConstants.AttachmentsFolder))
                        {
                            var file = Extract(entry, attachmentFolder);
                            if (Path.GetExtension(file).ToUpper() == FdiConstants.CffExtension)
                            {
                                cffFiles.Add(file);
                            }
                        }
                    }
                }

                if (catalog == null || eddFiles.Count == 0)
                {
                    throw new InvalidDataException("The FDI package holds no catalog or no EDD files.");
                }

                var profile = (ReadTag(catalog, FdiConstants.ProtocolTag) ?? string.Empty).ToLower();
                var deviceInfo = new DeviceInfo
                {
                    ManufacturerId = Normalize(ReadTag(catalog, FdiConstants.ManufacturerIdTag), 6),
                    ManufacturerName = ReadTag(catalog, FdiConstants.ManufacturerNameTag),
                    DeviceName = ReadTag(catalog, FdiConstants.DeviceNameTag),
                    DeviceType = Normalize(ReadTag(catalog, FdiConstants.DeviceTypeTag), 4),
                    IsHexadecimal = true,
                    DdFiles = eddFiles
                };
                if (FdiConstants.HartList.Contains(profile))
                {
                    deviceInfo.Protocol = Protocol.Hart;
                }
                else if (FdiConstants.FfList.Contains(profile))
                {
                    deviceInfo.Protocol = Protocol.FF;
                    deviceInfo.DdFiles.AddRange(cffFiles);
                }
                else
                {
                    throw new InvalidDataException("Unknown communication profile: " + profile);
                }

                var revisions = eddFiles.Select(PathExtractor.GetDeviceInfo).FirstOrDefault(info => info.DeviceRevision != null);
                if (revisions != null)
                {
                    deviceInfo.DeviceRevision = revisions.DeviceRevision;
                    deviceInfo.DdRevision = revisions.DdRevision;
                }

                if (deviceInfo.ManufacturerName == null && deviceInfo.ManufacturerId != null)
                {
                    deviceInfo.ManufacturerName = _manufacturers.GetManufacturerName(deviceInfo.ManufacturerId);
                }

                return new Status(deviceInfo, StatusType.Success, true);
            }
            catch (Exception exception)
            {
                return new Status(exception, StatusType.Failure, false);
            }
        }

        private static string Extract(ZipArchiveEntry entry, string folder)
        {
            var file = Path.Combine(folder, entry.Name);
            entry.ExtractToFile(file, true);
            return file;
        }

        /// <summary>
        /// The text between the tag and the next element of the catalog, or null.
        /// </summary>
        private static string ReadTag(string catalog, string tag)
        {
            var start = catalog.IndexOf(tag, StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                return null;
            }

            start += tag.Length;
            var end = catalog.IndexOf('<', start);
            var value = (end < 0 ? catalog.Substring(start) : catalog.Substring(start, end - start)).Trim();
            return value.Length == 0 ? null : value;
        }

        /// <summary>
        /// Upper-case hexadecimal without a 0x prefix, padded to the given number of digits.
        /// </summary>
        private static string Normalize(string hex, int digits)
        {
            if (hex == null)
            {
                return null;
            }

            return ulong.Parse(hex.ToUpper().StartsWith("0X") ? hex.Substring(2) : hex, NumberStyles.HexNumber).ToString("X" + digits);
        }

        private static string ToHex(string number, int digits)
        {
            return number == null ? null : ulong.Parse(number).ToString("X" + digits);
        }
    }
}
