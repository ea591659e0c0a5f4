/*
 * Builds an XML registration report describing this platform and its installed content.
 * GenerateRegistrationFile calls CollectData, which reads culture, UTC time, time zone and OS
 * version from the runtime, platform names from the hardware info service, and one Application
 * entry per content item from the browse service; the result is serialized with XmlSerializer.
 * GetContentType turns manifest type strings into ContentType values. The other private helpers
 * build Swappable module entries, map device metadata to Application entries, and look up install
 * dates through the same browse service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Velledex.Dragon.Swappable;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;
using System.Globalization;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class BrowseLogic : IBrowseLogic
    {
        private const string NotApplicable = "NOTAPPLICABLE";

        private readonly ILog _log;
        private readonly IBrowseService _browseService;
        private readonly IHardwareInfoService _hardwareInfoService;

        /// <summary>
        /// Both services are required. A null one is logged and rejected with ArgumentNullException
        /// before any field is set, so a constructed instance always holds both.
        /// </summary>
        public BrowseLogic(IBrowseService browseService, IHardwareInfoService hardwareInfoService)
        {
            _log = LogManager.Logger;

            if (browseService == null)
            {
                _log.Error("The browse service is null");
                throw new ArgumentNullException("browseService");
            }

            if (hardwareInfoService == null)
            {
                _log.Error("The hardware service is null");
                throw new ArgumentNullException("hardwareInfoService");
            }

            _browseService = browseService;
            _hardwareInfoService = hardwareInfoService;
        }

        /// <summary>
        /// Returns the XML as text rather than writing a file. Because the serializer writes into a
        /// StringWriter, the XML declaration names utf-16, whatever encoding the caller later uses
        /// to store the string.
        /// </summary>
        public string GenerateRegistrationFile()
        {
            _log.Trace("Generating a registration file");
            var rf = CollectData();

            using (var sw = new StringWriter())
            {
                var serializer = new XmlSerializer(typeof(RegistrationFile));
                serializer.Serialize(sw, rf);
                _log.Trace("The registration file has been generated");
                return sw.ToString();
            }
        }

        /// <summary>
        /// SystemAttributes and Software are written to without being created here, so
        /// RegistrationFile must provide them after construction. Timestamps use the sortable "s"
        /// pattern (yyyy-MM-ddTHH:mm:ss), which carries no zone suffix, so converting to UTC first
        /// is what keeps them comparable.
        /// </summary>
        private RegistrationFile CollectData()
        {
            var rf = new RegistrationFile();
            rf.RegionalSettings = CultureInfo.CurrentCulture.ToString();
            rf.TimeStamp = DateTime.UtcNow.ToString("s");
            // StandardName gives the standard-time name even while daylight saving time is in
            // effect.
            rf.TimeZone = TimeZone.CurrentTimeZone.StandardName;
            // PlatformName fills both the serial number and the SystemId.
            rf.SystemAttributes.SerialNumber = _hardwareInfoService.PlatformName;
            rf.Software.InstalledOs.Build = Environment.OSVersion.Version.ToString();
            rf.SystemAttributes.Name = _hardwareInfoService.PlatformFriendlyName;
            rf.SystemId = _hardwareInfoService.PlatformName;
            rf.Software.InstalledOs.OsName = Environment.OSVersion.ToString();

            // Each content costs one extra GetContentInfo call to fetch its installation date,
            // which is converted to UTC before formatting.
            foreach (var content in _browseService.GetContents(new BrowseServiceFilterCriteriaStub()))
            {
                var ci = _browseService.GetContentInfo(content.Id);
                var app = new Application
                    {
                        Id = content.Manifest.Id,
                        Name = content.Manifest.Description,
                        Publisher = content.Manifest.Publisher,
                        Version = content.Manifest.Version.ToString(),
                        InstalledDate = ci.InstallationDate.ToUniversalTime().ToString("s"),
                        Type = GetContentType(content.Manifest.ContentType),
                        Details = content.Manifest.Details
                    };

                var appContent = content as ApplicationContent;
                if (appContent != null)
                {
                    // An application flagged as part of the OS is reported as Os whatever its
                    // manifest type says.
                    if (appContent.IsOsPart)
                    {
                        app.Type = ContentType.Os;
                    }
                }

                _log.Trace("Found an application: {0}", app);

                rf.Software.Applications.Add(app);
            }
            return rf;
        }

        /// <summary>
        /// A serial must be exactly twelve characters, each passing Char.IsDigit. Anything else,
        /// including null, is logged and replaced by twelve nines; for example "12345" (length 5)
        /// is reported as "999999999999". The module applications are copied into an array.
        /// </summary>
        private Swappable CreateSwappable(Module module, List<Application> moduleApps)
        {
            var serial = module.SerialNumber;

            //Due to current security threat, must use a serial number 999999999999. PC platform only. Otherwise,
            //we will pass back a valid but unverified serial number.
            if (serial == null || serial.Length != 12 || serial.Any(c => !Char.IsDigit(c)))
            { 
                _log.Error(string.Format("Warning: Swappable module-type {0} serial-number is invalid and defaulting to all 9's, length={1}, value='{2}'", module.Type, serial == null ? "<serial-number is null>" : serial.Length.ToString(), serial == null ? "<serial-number is null>" : serial));
                serial = new string('9', 12);
            }
            return new Swappable
            {
                ModelType = module.ModelType, 
                SerialNumber = serial,         //Use non-verified serial number
                ModelRevision = module.HardwareVersion,
                ModuleType = DetermineSwappableType(module.Type),
                Applications = moduleApps.ToArray()
            };
        }

        /// <summary>
        /// Core and CoreBoard both map to CoreBoard, Io maps to Io, and every other module type
        /// falls back to Other.
        /// </summary>
        private static SwappableType DetermineSwappableType(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.CoreBoard:
                case ModuleType.Core:
                    return SwappableType.CoreBoard;
                case ModuleType.Io:
                    return SwappableType.Io;
                default:
                    return SwappableType.Other;
            }
        }

        /// <summary>
        /// Matches the string exactly and case-sensitively, so a null, unknown or differently cased
        /// value such as "os" stays Application. "Help" becomes Manuals and "DD" becomes
        /// DeviceDescription.
        /// </summary>
        private static ContentType GetContentType(string type)
        {
            ContentType result = ContentType.Application;

            switch (type)
            {
                case "Application":
                    result = ContentType.Application;
                    break;
                case "Firmware":
                    result = ContentType.Firmware;
                    break;
                case "DD":
                    result = ContentType.DeviceDescription;
                    break;
                case "OS":
                    result = ContentType.Os;
                    break;
                case "KBA":
                    result = ContentType.KBA;
                    break;
                case "License":
                    result = ContentType.License;
                    break;
                case "Activation":
                    result = ContentType.Activation;
                    break;
                case "Help":
                    result = ContentType.Manuals;
                    break;
                case "PdfFiles":
                    result = ContentType.PdfFiles;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Only module ids 4, 6 and 7 have an application id; any other id yields an empty string.
        /// </summary>
        private static string GetSwappableApplicationId(int moduleId)
        {
            var result = string.Empty;

            switch (moduleId)
            {
                case 4:
                    result = "TREX_2401_FIRMWARE";
                    break;
                case 6:
                    result = "TREX_2301_FIRMWARE";
                    break;
                case 7:
                    result = "TREX_2302_FIRMWARE";
                    break;
            }

            return result;
        }

        /// <summary>
        /// The entry is always typed as DeviceDescription, and the version is DdRev prefixed with
        /// "1.", so a DdRev of 3 gives "1.3".
        /// </summary>
        private static Application MapDevicetoApplicationEntry(DeviceInfoMetaData device)
        {
            return new Application
            {
                Id = device.Id,
                Name = device.Name,
                Type = ContentType.DeviceDescription,
                Publisher = device.Publisher,
                InstalledDate = device.InstalledDate,
                Version = "1." + device.DdRev
            };
        }

        /// <summary>
        /// Walks the whole browse listing instead of looking the id up directly. If several
        /// contents share the id, the last one's date wins, and no match gives an empty string. The
        /// comparison is an exact, case-sensitive string match.
        /// </summary>
        private string GetSwappableApplicationInstalledDate(string appId)
        {
            var result = string.Empty;

            foreach (var content in _browseService.GetContents(new BrowseServiceFilterCriteriaStub()))
            {
                if (content.Id == appId)
                {
                    var ci = _browseService.GetContentInfo(appId);
                    result = ci.InstallationDate.ToUniversalTime().ToString("s");
                }
            }

            return result;
        }
    }
}
