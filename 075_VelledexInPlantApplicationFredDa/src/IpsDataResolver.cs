using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Content = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content;
using ContentType = Velledex.InPlant.Common.DataTransferObjects.Types.ContentType;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    /// <summary>
    /// Translates between the IPS data (registration files, contents and their details, platform
    /// ids) and the application's models.
    /// </summary>
    public static class IpsDataResolver
    {
        /// <summary>
        /// A TREX platform id starts with the model prefix "Trex" where its serial number starts
        /// with "2101" ("Trex0012345678" is serial number "21010012345678"); other ids (a PC's host
        /// name) are their own serial number.
        /// </summary>
        private const string TrexPlatformPrefix = "Trex";

        private const string TrexSerialPrefix = "2101";

        /// <summary>
        /// Targeted platform id of contents meant for no platform in particular.
        /// </summary>
        private const string NotTargeted = "NotTargeted";

        /// <summary>
        /// Publisher and id of the operating system entry made from a registration file.
        /// </summary>
        private const string Epm = "Velledex Process Management";

        private const string OsId = "TREX_ARM_OS";

        private static readonly Dictionary<ContentType, Content> LocalTypes = new Dictionary<ContentType, Content>
        {
            { ContentType.DeviceDescription, Content.DD },
            { ContentType.DeviceDescriptionUpdate, Content.DD },
            { ContentType.DD, Content.DD },
            { ContentType.Firmware, Content.Firmware },
            { ContentType.FirmwareUpdate, Content.Firmware },
            { ContentType.FirmwareBundle, Content.Firmware },
            { ContentType.Firmware_Module, Content.Firmware },
            { ContentType.Application, Content.Application },
            { ContentType.ApplicationUpdate, Content.ApplicationUpdate },
            { ContentType.PCApplication, Content.Application },
            { ContentType.PCComponent, Content.Application },
            { ContentType.PCExtension, Content.Application },
            { ContentType.PcContent, Content.Application },
            { ContentType.PlatformContent, Content.Application },
            { ContentType.Function, Content.Application },
            { ContentType.Os, Content.OperatingSystem },
            { ContentType.OS, Content.OperatingSystem },
            { ContentType.FoundationSystemImage, Content.OperatingSystem },
            { ContentType.OsUpdate, Content.OsUpdate },
            { ContentType.KBA, Content.Kba },
            { ContentType.Knowledgebase, Content.Kba },
            { ContentType.Manuals, Content.Manual },
            { ContentType.Documentation, Content.Manual },
            { ContentType.PdfFiles, Content.Manual },
            { ContentType.License, Content.License },
            { ContentType.LicenseFile, Content.License },
            { ContentType.Activation, Content.License },
            { ContentType.ActivationFile, Content.License },
            { ContentType.RegistrationFile, Content.FileDefinition },
            { ContentType.ServiceContract, Content.ServiceContract },
            { ContentType.Package, Content.Package },
            { ContentType.DigitalDevice, Content.DigitalDevice },
            { ContentType.Driver, Content.DeviceDriver },
            { ContentType.Hardware, Content.Swappable },
            { ContentType.SwappableHardware, Content.Swappable },
            { ContentType.Custom, Content.GeneralPurposeFile },
            { ContentType.Media, Content.GeneralPurposeFile },
            { ContentType.Unknown, Content.NotApplicable }
        };

        private static readonly Dictionary<Content, ContentType> ForeignTypes = new Dictionary<Content, ContentType>
        {
            { Content.DD, ContentType.DD },
            { Content.DDBinary, ContentType.DD },
            { Content.Firmware, ContentType.Firmware },
            { Content.FirmwareBinary, ContentType.Firmware },
            { Content.ControllerFirmware, ContentType.Firmware },
            { Content.Application, ContentType.Application },
            { Content.AppBinary, ContentType.Application },
            { Content.ApplicationUpdate, ContentType.ApplicationUpdate },
            { Content.OperatingSystem, ContentType.OS },
            { Content.OsBinary, ContentType.OS },
            { Content.OsUpdate, ContentType.OsUpdate },
            { Content.OSUpdate, ContentType.OsUpdate },
            { Content.Kba, ContentType.KBA },
            { Content.Manual, ContentType.Manuals },
            { Content.License, ContentType.License },
            { Content.FileDefinition, ContentType.RegistrationFile },
            { Content.ServiceContract, ContentType.ServiceContract },
            { Content.ServiceContractUpdate, ContentType.ServiceContract },
            { Content.Package, ContentType.Package },
            { Content.DdPackage, ContentType.Package },
            { Content.DigitalDevice, ContentType.DigitalDevice },
            { Content.DeviceDriver, ContentType.Driver },
            { Content.DeviceDriverUpdate, ContentType.Driver },
            { Content.Swappable, ContentType.Hardware },
            { Content.GeneralPurposeFile, ContentType.Custom },
            { Content.NotApplicable, ContentType.Unknown }
        };

        public static string ResolveToSerialNumber(this string platformId)
        {
            if (platformId != null && platformId.StartsWith(TrexPlatformPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return TrexSerialPrefix + platformId.Substring(TrexPlatformPrefix.Length);
            }

            return platformId;
        }

        public static string ResolveToPlatformId(this string serialNumber)
        {
            if (serialNumber != null && serialNumber.StartsWith(TrexSerialPrefix, StringComparison.Ordinal))
            {
                return TrexPlatformPrefix + serialNumber.Substring(TrexSerialPrefix.Length);
            }

            return serialNumber;
        }

        /// <summary>
        /// Whether a content's targeted platform id names one platform (a TREX serial number or
        /// platform id) rather than none.
        /// </summary>
        public static bool IsLocationTargetSerialNumber(string targetedPlatformId)
        {
            if (string.IsNullOrWhiteSpace(targetedPlatformId) || targetedPlatformId == NotTargeted)
            {
                return false;
            }

            var serialNumber = targetedPlatformId.ResolveToSerialNumber();
            return serialNumber.StartsWith(TrexSerialPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// The connection type an orchestrator request goes over, for the application's one.
        /// </summary>
        public static ConnectionType GetIpsConnectionType(PlatformConnectionType connectionType)
        {
            switch (connectionType)
            {
                case PlatformConnectionType.Usb:
                    return ConnectionType.Usb;
                case PlatformConnectionType.Serial:
                    return ConnectionType.Serial;
                case PlatformConnectionType.Ethernet:
                    return ConnectionType.TcpEthernet;
                case PlatformConnectionType.Wifi:
                    return ConnectionType.TcpWiFi;
                case PlatformConnectionType.Bluetooth:
                    return ConnectionType.TcpBluetooth;
                case PlatformConnectionType.Socket:
                    return ConnectionType.TcpCellular;
                case PlatformConnectionType.All:
                    return ConnectionType.Any;
                default:
                    return ConnectionType.None;
            }
        }

        /// <summary>
        /// A platform as its registration file describes it: its system attributes, activation,
        /// and as installed contents its applications (drivers, firmware and hardware aside), its
        /// operating system and its swappables' firmware. A file without an installed operating
        /// system is a platform that could not be reached, with no contents.
        /// </summary>
        public static DragonProduct MapRegistrationFileToDragonProduct(RegistrationFile registrationFile)
        {
            var fileToolkit = new FileToolkit();
            var attributes = registrationFile.SystemAttributes ?? new SystemAttribute();
            var items = new List<IContent>();
            var platform = new DragonProduct
            {
                Id = registrationFile.SystemId,
                Name = attributes.Name,
                Model = attributes.Model,
                Processor = attributes.Processor,
                DiskDrive = fileToolkit.GetHumanReadableFileSize(double.Parse(attributes.DiskDrive ?? "0", CultureInfo.InvariantCulture)),
                MaxMemoryStorage = fileToolkit.GetHumanReadableFileSize(double.Parse(attributes.Memory ?? "0", CultureInfo.InvariantCulture)),
                ActivationState = GetActivationState(registrationFile.RegistrationFlag),
                ConnectionState = PlatformConnectionState.NotReachable,
                InstalledContents = items,
                Swappables = new List<ISwappable>(),
                History = new List<Velledex.InPlant.Application.Fred.Common.Interfaces.Models.ChangeLog>()
            };

            var software = registrationFile.Software;
            if (software == null || software.InstalledOs == null)
            {
                return platform;
            }

            platform.ConnectionState = PlatformConnectionState.Reachable;
            platform.OsName = software.InstalledOs.OsName;
            platform.OsBuild = software.InstalledOs.Build;

            foreach (var application in software.Applications ?? new List<Velledex.InPlant.Common.DataTransferObjects.Application>())
            {
                if (application.Type == ContentType.Driver || application.Type == ContentType.Firmware
                    || application.Type == ContentType.Firmware_Module || application.Type == ContentType.Hardware
                    || string.Equals(application.Id, OsId, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var content = new DragonContent
                {
                    Id = application.Id,
                    Name = application.Name,
                    ContentType = GetLocalType(application.Type),
                    Manufacturer = application.Publisher,
                    Protocol = CommunicationProtocol.FTP,
                    TargetPlatform = attributes.SerialNumber,
                    InstalledDate = string.IsNullOrEmpty(application.InstalledDate) ? application.InstalledDate : ParseToDateTime(application.InstalledDate).ToShortDateString(),
                    Version = GetVersion(application.Version, application.Type, false)
                };

                if (application.Type == ContentType.Function)
                {
                    content.ExpirationDate = GetExpirationDate(attributes.SerialNumber + application.Id, software.Applications);
                }

                items.Add(content);
            }

            items.Add(new DragonContent
            {
                Id = OsId,
                Name = software.InstalledOs.OsName,
                ContentType = Content.OperatingSystem,
                Version = software.InstalledOs.Build,
                Manufacturer = Epm,
                TargetPlatform = attributes.SerialNumber,
                InstalledDate = MainResources.NotAvailable
            });

            foreach (var swappable in registrationFile.Swappables ?? new List<Swappable>())
            {
                foreach (var firmware in swappable.Applications ?? new List<Velledex.InPlant.Common.DataTransferObjects.Application>())
                {
                    var content = GetFirmware(new DragonContent
                    {
                        Id = firmware.Id,
                        Name = firmware.Name,
                        ContentType = Content.Firmware,
                        Version = GetVersion(firmware.Version, ContentType.Firmware, false),
                        Manufacturer = Epm,
                        TargetPlatform = attributes.SerialNumber,
                        InstalledDate = string.IsNullOrEmpty(firmware.InstalledDate) ? firmware.InstalledDate : ParseToDateTime(firmware.InstalledDate).ToShortDateString()
                    }, swappable.ModelType);

                    if (content.Id != null)
                    {
                        items.Add(content);
                    }
                }

                platform.Swappables.Add(new DragonSwappable
                {
                    SerialNumber = swappable.SerialNumber,
                    ModelName = swappable.ModelName,
                    ModelRevision = swappable.ModelRevision,
                    ModuleType = GetFirmwareModuleType(swappable.ModuleType.ToString())
                });
            }

            return platform;
        }

        public static Content GetLocalType(ContentType contentType)
        {
            Content local;
            return LocalTypes.TryGetValue(contentType, out local) ? local : Content.NotApplicable;
        }

        public static ContentType GetForeignType(Content content)
        {
            ContentType foreign;
            return ForeignTypes.TryGetValue(content, out foreign) ? foreign : ContentType.Unknown;
        }

        /// <summary>
        /// A version string as a comparable version: missing or non-numeric parts count as 0, so
        /// "2" is 2.0, "1.10" is above "1.9" and an empty string is 0.0.
        /// </summary>
        public static Version GetVersion(string version)
        {
            var numbers = (version ?? string.Empty).Trim().Split('.').Take(4).Select(part =>
            {
                int number;
                return int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number >= 0 ? number : 0;
            }).ToList();

            while (numbers.Count < 2)
            {
                numbers.Add(0);
            }

            switch (numbers.Count)
            {
                case 2:
                    return new Version(numbers[0], numbers[1]);
                case 3:
                    return new Version(numbers[0], numbers[1], numbers[2]);
                default:
                    return new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
            }
        }

        /// <summary>
        /// The version shown for a content. Firmware reports its version with the module's build
        /// appended ("1.2.3.4"); the screens show firmware by major and minor ("1.2"), as the
        /// firmware ids carry the rest. An update's version is shown as it comes.
        /// </summary>
        public static string GetVersion(string version, ContentType contentType, bool isUpdate)
        {
            if (string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }

            version = version.Trim();

            if (!isUpdate && (contentType == ContentType.Firmware || contentType == ContentType.Firmware_Module))
            {
                return string.Join(".", version.Split('.').Take(2));
            }

            return version;
        }

        /// <summary>
        /// Dates in the IPS data are written in the sortable form ("s"); older files use the
        /// current culture's form. A value that is neither throws FormatException.
        /// </summary>
        public static DateTime ParseToDateTime(string dateTime)
        {
            DateTime result;
            if (DateTime.TryParseExact(dateTime, "s", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }

            if (DateTime.TryParse(dateTime, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                return result;
            }

            return DateTime.Parse(dateTime, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The expiry date of a licensed function: its licence is the registered application whose
        /// id is the platform's serial number followed by the function's id, and it expires
        /// DurationDays after its StartDate. Empty when there is no such licence or it never
        /// expires.
        /// </summary>
        public static string GetExpirationDate(string licenseId, List<Velledex.InPlant.Common.DataTransferObjects.Application> applications)
        {
            if (applications == null)
            {
                return string.Empty;
            }

            var license = applications.FirstOrDefault(a => string.Equals(a.Id, licenseId, StringComparison.OrdinalIgnoreCase));
            if (license == null || license.Details == null)
            {
                return string.Empty;
            }

            var startDate = license.Details.FirstOrDefault(d => d.Key == "StartDate");
            var duration = license.Details.FirstOrDefault(d => d.Key == "DurationDays");
            int days;
            if (startDate == null || duration == null || !int.TryParse(duration.Value, out days) || days <= 0)
            {
                return string.Empty;
            }

            return ParseToDateTime(startDate.Value).AddDays(days).ToShortDateString();
        }

        /// <summary>
        /// Device package details are written by the DD import as ProtocolName, DeviceName and
        /// DdRevision data.
        /// </summary>
        public static DragonContent GetDdInformation(DragonContent content, Data[] contentDetails)
        {
            if (content == null || contentDetails == null)
            {
                return content;
            }

            content.DdDetails = new DdDetails
            {
                Protocol = GetDetailValue(contentDetails, "ProtocolName"),
                DeviceModelInfo = GetDetailValue(contentDetails, "DeviceName"),
                DdRevision = GetDetailValue(contentDetails, "DdRevision")
            };

            return content;
        }

        public static Data[] GetDdContentDetails(IDdDetails ddDetails)
        {
            if (ddDetails == null)
            {
                return new Data[0];
            }

            return new[]
            {
                new Data { Key = "ProtocolName", Value = ddDetails.Protocol },
                new Data { Key = "DeviceName", Value = ddDetails.DeviceModelInfo },
                new Data { Key = "DdRevision", Value = ddDetails.DdRevision }
            };
        }

        /// <summary>
        /// A package is certified when the packager flagged it with its certificate.
        /// </summary>
        public static bool IsCertified(Data[] contentDetails)
        {
            return GetDetailValue(contentDetails, "Flag") == "Certificate";
        }

        public static Data GetDataFromContentDetails(List<Data> contentDetails, string key)
        {
            return contentDetails == null ? null : contentDetails.FirstOrDefault(d => d != null && d.Key == key);
        }

        /// <summary>
        /// A swappable's firmware is known for a module with a model type; the firmware of a module
        /// with none (0) is left out (null Id).
        /// </summary>
        public static DragonContent GetFirmware(DragonContent content, int modelType)
        {
            if (modelType <= 0)
            {
                content.Id = null;
                return content;
            }

            content.Model = modelType.ToString(CultureInfo.InvariantCulture);
            return content;
        }

        /// <summary>
        /// A swappable's module type as shown ("PersonalityModule" is "Personality Module").
        /// </summary>
        public static string GetFirmwareModuleType(string moduleType)
        {
            if (string.IsNullOrEmpty(moduleType))
            {
                return string.Empty;
            }

            var words = new System.Text.StringBuilder();
            foreach (var character in moduleType)
            {
                if (char.IsUpper(character) && words.Length > 0)
                {
                    words.Append(' ');
                }

                words.Append(character);
            }

            return words.ToString();
        }

        public static PlatformActivationState GetActivationState(bool registrationFlag)
        {
            return registrationFlag ? PlatformActivationState.Activated : PlatformActivationState.NotActivated;
        }

        /// <summary>
        /// The text to show for a DORDANOR failure: the localized text of its DORDANOR code where
        /// there is one, else the failure's own message.
        /// </summary>
        public static string GetDordanorStatusMessage(Status status)
        {
            if (status == null)
            {
                return string.Empty;
            }

            var exception = status.StatusData as Exception;
            var message = exception != null ? exception.Message : Convert.ToString(status.StatusData, CultureInfo.InvariantCulture);
            bool matched;
            return ResourceMessageMapper.GetDORDANORMessage(message, out matched);
        }

        public static string GetLastFolderNameFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            var parts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length < 2 ? string.Empty : parts[parts.Length - 2];
        }

        private static string GetDetailValue(IEnumerable<Data> contentDetails, string key)
        {
            if (contentDetails == null)
            {
                return null;
            }

            var detail = contentDetails.FirstOrDefault(d => d != null && d.Key == key);
            return detail == null ? null : detail.Value;
        }
    }
}
