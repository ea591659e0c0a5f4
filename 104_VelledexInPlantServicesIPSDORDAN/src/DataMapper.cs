using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using CmsContent = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;
using CmsContentType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;
using CmsData = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Data;
using DtoContentType = Velledex.InPlant.Common.DataTransferObjects.Types.ContentType;
using DtoData = Velledex.InPlant.Common.DataTransferObjects.Data;

namespace Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository
{
    /// <summary>
    /// Maps between registration files (what a platform reports) and registration information
    /// (the DORDANOR install base), and reads versions and content details.
    /// </summary>
    public static class DataMapper
    {
        /// <summary>
        /// "1" reads as 1.0; a missing or unreadable version reads as 0.0.
        /// </summary>
        public static Version GetVersion(this string version)
        {
            Version result;
            if (string.IsNullOrWhiteSpace(version))
            {
                return new Version(0, 0);
            }

            var text = version.Trim();
            if (!text.Contains("."))
            {
                text += ".0";
            }

            return Version.TryParse(text, out result) ? result : new Version(0, 0);
        }

        /// <summary>
        /// "2.1.7" gives "2.1".
        /// </summary>
        public static string GetVersionMajorMinor(string version)
        {
            var parsed = GetVersion(version);
            return string.Format("{0}.{1}", parsed.Major, parsed.Minor);
        }

        public static List<RegistrationInformation> MapRegFileToRegInfo(this List<RegistrationFile> registrationFiles)
        {
            return registrationFiles.Select(MapRegFileToRegInfo).ToList();
        }

        public static RegistrationInformation MapRegFileToRegInfo(RegistrationFile registrationFile)
        {
            var attributes = registrationFile.SystemAttributes ?? new SystemAttribute();
            var applications = registrationFile.Software == null || registrationFile.Software.Applications == null
                ? new List<Application>()
                : registrationFile.Software.Applications;

            return new RegistrationInformation
            {
                TimeStamp = registrationFile.TimeStamp,
                TimeZone = registrationFile.TimeZone,
                RegionalSettings = registrationFile.RegionalSettings,
                SystemId = registrationFile.SystemId,
                RegistrationFlag = registrationFile.RegistrationFlag,
                Location = registrationFile.Location,
                PlatformInformation = new PlatformInformation
                {
                    Name = attributes.Name,
                    ParentPlatformId = attributes.ParentPlatformId,
                    Model = attributes.Model,
                    SerialNumber = attributes.SerialNumber,
                    TagNumber = attributes.TagNumber,
                    BiosVersion = attributes.BiosVersion,
                    Processor = attributes.Processor,
                    Memory = attributes.Memory,
                    DiskDrive = attributes.DiskDrive,
                    PlatformType = attributes.PlatformType,
                    ModuleType = attributes.ModuleType.ToString(),
                    ModelRevision = attributes.ModelRevision,
                    ModelType = attributes.ModelType.ToString()
                },
                Contents = applications.Select(a => new CmsContent
                {
                    Id = a.Id,
                    Description = a.Name,
                    Publisher = a.Publisher,
                    Version = a.Version,
                    CreationDate = a.InstalledDate,
                    ContentTypeDetail = new ContentTypeDetail(MapRfContentType(a.Type),
                        a.Details == null ? null : a.Details.Select(d => new CmsData { Key = d.Key, Value = d.Value }).ToArray())
                }).ToList()
            };
        }

        public static List<RegistrationFile> MapRegInfoToRegFile(this List<RegistrationInformation> registrationInformation)
        {
            return registrationInformation.Select(MapRegInfoToRegFile).ToList();
        }

        public static RegistrationFile MapRegInfoToRegFile(RegistrationInformation registrationInformation)
        {
            var platform = registrationInformation.PlatformInformation ?? new PlatformInformation();
            int modelType;
            SwappableType moduleType;
            int.TryParse(platform.ModelType, out modelType);
            Enum.TryParse(platform.ModuleType, out moduleType);

            return new RegistrationFile
            {
                TimeStamp = registrationInformation.TimeStamp,
                TimeZone = registrationInformation.TimeZone,
                RegionalSettings = registrationInformation.RegionalSettings,
                SystemId = registrationInformation.SystemId,
                RegistrationFlag = registrationInformation.RegistrationFlag,
                Location = registrationInformation.Location,
                SystemAttributes = new SystemAttribute
                {
                    Name = platform.Name,
                    ParentPlatformId = platform.ParentPlatformId,
                    Model = platform.Model,
                    SerialNumber = platform.SerialNumber,
                    TagNumber = platform.TagNumber,
                    BiosVersion = platform.BiosVersion,
                    Processor = platform.Processor,
                    Memory = platform.Memory,
                    DiskDrive = platform.DiskDrive,
                    PlatformType = platform.PlatformType,
                    ModuleType = moduleType,
                    ModelRevision = platform.ModelRevision,
                    ModelType = modelType
                },
                Software = new Software
                {
                    Applications = (registrationInformation.Contents ?? new List<CmsContent>()).Select(c => new Application
                    {
                        Id = c.Id,
                        Name = c.Description,
                        Publisher = c.Publisher,
                        Version = c.Version,
                        InstalledDate = c.CreationDate,
                        Type = c.ContentTypeDetail == null ? DtoContentType.Unknown : MapRiContentType(c.ContentTypeDetail.ContentType),
                        Details = c.ContentTypeDetail == null || c.ContentTypeDetail.Items == null
                            ? null
                            : c.ContentTypeDetail.Items.Select(d => new ContentDetail { Key = d.Key, Value = d.Value }).ToArray()
                    }).ToList()
                }
            };
        }

        /// <summary>
        /// Registration files are saved with their applications' details left out.
        /// </summary>
        public static List<RegistrationFile> TrimContentsForRegistration(this List<RegistrationFile> registrationFiles)
        {
            foreach (var application in registrationFiles.Where(rf => rf.Software != null && rf.Software.Applications != null)
                         .SelectMany(rf => rf.Software.Applications))
            {
                application.Details = null;
            }

            return registrationFiles;
        }

        public static List<RegistrationInformation> TrimContentsForRegistration(this List<RegistrationInformation> registrationInformation)
        {
            foreach (var content in registrationInformation.Where(ri => ri.Contents != null).SelectMany(ri => ri.Contents)
                         .Where(c => c.ContentTypeDetail != null))
            {
                content.ContentTypeDetail.Items = null;
            }

            return registrationInformation;
        }

        /// <summary>
        /// Content types of the install base map to the registration file's types by name.
        /// </summary>
        public static DtoContentType MapRiContentType(CmsContentType contentType)
        {
            DtoContentType result;
            return Enum.TryParse(contentType.ToString(), true, out result) ? result : DtoContentType.Unknown;
        }

        public static CmsContentType MapRfContentType(DtoContentType contentType)
        {
            CmsContentType result;
            return Enum.TryParse(contentType.ToString(), true, out result) ? result : CmsContentType.Unknown;
        }

        public static List<DtoData> MapRIContentDetailsToRFContentDetails(List<CmsData> items)
        {
            return items.Select(d => new DtoData { Key = d.Key, Value = d.Value }).ToList();
        }

        /// <summary>
        /// The detail under the key, or an empty one when the key is missing.
        /// </summary>
        public static CmsData GetDataFromContentDetails(List<CmsData> items, string key)
        {
            return items.FirstOrDefault(d => d.Key == key) ?? new CmsData { Key = key };
        }

        /// <summary>
        /// Service contract names carry their duration: "SUST" for 365 days gives "SUST-365";
        /// a name that already has a '-' part is kept.
        /// </summary>
        public static string ConvertScServiceName(string serviceName, int durationDays)
        {
            return serviceName.Contains("-") ? serviceName : string.Format("{0}-{1}", serviceName, durationDays);
        }
    }
}
