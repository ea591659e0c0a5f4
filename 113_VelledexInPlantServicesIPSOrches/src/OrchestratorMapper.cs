/*
 * Converts in both directions between the package information model (CmsPackageBase Content, Data,
 * RegistrationInformation, PlatformInformation) and the shared data transfer objects. Most methods
 * use AutoMapper's static Mapper for the bulk copy and then patch fields by hand: license keys,
 * descriptions, detail items, the OS entry and the software list.
 * MapRegistrationInformationToRegistrationFile reuses MapContentImsToContents, which calls
 * MapContentImsToTargetedContents and MapContentImDetailsToContentDetails, so their skipping and
 * logging rules carry over. Each Mapper.Map call needs a map for its type pair in AutoMapper's
 * static configuration. The only shared state is the logger.
 */
using AutoMapper;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Logging.Log4Net;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Linq;
using ContentType = Velledex.InPlant.Common.DataTransferObjects.Types.ContentType;

namespace Velledex.InPlant.Services.IPS.Orchestrator.Common
{
    using Common = Velledex.InPlant.Common;
    using CmsPackageBase = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

    /// <summary>
    /// Config to map Orchestrator related DTO's for business logic
    /// </summary>
    public static class OrchestratorMapper
    {
        /// <summary>
        /// Created once for the class and used only by MapContentImsToTargetedContents to record
        /// items it could not map.
        /// </summary>
        private static ILogger _logger = new Log4NetLogger(typeof(OrchestratorMapper));

        /// <summary>
        /// Method to map Contents to Content Information Models
        /// </summary>
        public static List<Common.DataTransferObjects.Content> MapContentImsToTargetedContents(List<CmsPackageBase.Content.Content> contentItems, string platformId)
        {
            // A null input list yields this empty list rather than null. Null entries are skipped,
            // so the result can be shorter than the input.
            var contents = new List<Common.DataTransferObjects.Content>();

            if (contentItems != null)
            {
                foreach (CmsPackageBase.Content.Content contentItem in contentItems)
                {
                    if (contentItem != null)
                    {
                        // The try covers one item. Any exception logs the item Id and message,
                        // drops just that item, and the loop moves on. For example, an item whose
                        // ContentTypeDetail is null throws at the type check below and is left
                        // out.
                        try
                        {
                            // Mapping runs before the license entry is appended. Whenever Items is
                            // non-null, the ContentDetails the mapper produced are later replaced
                            // from Items.
                            Common.DataTransferObjects.Content content = Mapper.Map<CmsPackageBase.Content.Content, Common.DataTransferObjects.Content>(contentItem);
                            content.TargetedPlatformId = platformId;

                            if (contentItem.ContentTypeDetail.ContentType == CmsPackageBase.Content.ContentType.PlatformDRM || contentItem.ContentTypeDetail.ContentType == CmsPackageBase.Content.ContentType.UninstallKey)
                            {
                                // For PlatformDRM and UninstallKey items, the file name is exposed
                                // as a LicenseKey detail. The entry is added to the input item
                                // itself, so mapping the same item a second time appends a second
                                // LicenseKey entry.
                                Data[] itemToAdd = new[]
                                {
                                    new CmsPackageBase.Content.Data(){
                                     Key = "LicenseKey",
                                      Value = contentItem.FileName }
                                };

                                if (contentItem.ContentTypeDetail.Items == null)
                                    contentItem.ContentTypeDetail.Items = itemToAdd;
                                else
                                {
                                    // Concat keeps existing entries first. For example, an
                                    // UninstallKey item with Items [A] and FileName k.lic ends
                                    // with [A, LicenseKey=k.lic], and the DTO gets two details in
                                    // that order.
                                    contentItem.ContentTypeDetail.Items = contentItem.ContentTypeDetail.Items.Concat(itemToAdd).ToArray();
                                }
                            }

                            // Items is still null for an item of another type with no items; in
                            // that case ContentDetails keeps what the mapper produced.
                            if (contentItem.ContentTypeDetail.Items != null)
                            {
                                content.ContentDetails = MapContentImDetailsToContentDetails(contentItem.ContentTypeDetail.Items.ToList()).ToArray();
                            }
                            contents.Add(content);
                        }
                        catch (Exception e)
                        {
                            // The log text is the item Id, two dashes and the exception message;
                            // the stack trace is not logged.
                            _logger.Log(new LogEntry(contentItem.Id + "--" + e.Message));
                        }

                    }
                }
            }
            return contents;
        }

        /// <summary>
        /// Method to map Content Ims to Contents
        /// </summary>
        public static List<Common.DataTransferObjects.Data> MapContentImDetailsToContentDetails(List<CmsPackageBase.Content.Data> contentItemData)
        {
            // Relies on AutoMapper's list mapping, which applies the configured Data map to each
            // element in order.
            return Mapper.Map<List<CmsPackageBase.Content.Data>,
                List<Common.DataTransferObjects.Data>>(contentItemData);
        }

        /// <summary>
        /// Method to map Contents to Content Information Models
        /// </summary>
        public static List<Common.DataTransferObjects.Content> MapContentImsToContents(this List<CmsPackageBase.Content.Content> contentItems)
        {
            // Same skipping and license rules as the targeted version, with TargetedPlatformId set
            // to an empty string on every result.
            return MapContentImsToTargetedContents(contentItems, string.Empty);
        }

        /// <summary>
        /// Method to map Contents to Content Information Models
        /// </summary>
        public static List<CmsPackageBase.Content.Content> MapContentsToContentIms(this List<Common.DataTransferObjects.Content> contents)
        {
            List<CmsPackageBase.Content.Content> contentIms = new List<CmsPackageBase.Content.Content>();
            // Unlike MapContentImsToTargetedContents, this method checks neither the list nor its
            // elements, so a null list or a null element ends in an exception.
            foreach (var content in contents)
            {
                CmsPackageBase.Content.Content contentIm = Mapper.Map<Common.DataTransferObjects.Content, CmsPackageBase.Content.Content>(content);

                // AnvaGeneral patch (description)
                if (content.ContentType == ContentType.AnvaGeneral2)
                {
                    // Only the first detail is read; with no details the description stays as
                    // mapped.
                    if (content.ContentDetails != null && content.ContentDetails.Any() && content.ContentDetails[0].Value != null)
                    {
                        // For AnvaGeneral2 the detail list is not copied into Items at all; Items
                        // stays as the mapper set it.
                        contentIm.Description = content.ContentDetails[0].Value;

                    }
                }
                else
                {
                    // Here details replace Items wholesale, copying Key and Value only. A null
                    // ContentDetails leaves the mapped Items in place, while an empty one sets
                    // Items to an empty array.
                    if (content.ContentDetails != null)
                    {
                        List<CmsPackageBase.Content.Data> contentItemData = new List<CmsPackageBase.Content.Data>();
                        foreach (var contentDetail in content.ContentDetails)
                        {
                            contentItemData.Add(new CmsPackageBase.Content.Data() { Key = contentDetail.Key, Value = contentDetail.Value });
                        }

                        // Assumes the mapper produced a non-null ContentTypeDetail; otherwise this
                        // assignment throws.
                        contentIm.ContentTypeDetail.Items = contentItemData.ToArray();
                    }
                }

                contentIms.Add(contentIm);
            }

            return contentIms;
        }

        /// <summary>
        /// Method to map RegistrationInformation to PlatformInformation
        /// </summary>
        public static RegistrationInformation MapRegistrationFileToRegistrationInformation(this Common.DataTransferObjects.RegistrationFile registrationFile)
        {
            // Both the file and its SystemAttributes are mapped first. The Contents list built
            // below is assigned last, replacing anything the mapper put there.
            RegistrationInformation registrationInformation = Mapper.Map<Common.DataTransferObjects.RegistrationFile, RegistrationInformation>(registrationFile);
            PlatformInformation platformInformation = Mapper.Map<Common.DataTransferObjects.SystemAttribute, PlatformInformation>(registrationFile.SystemAttributes);

            List<CmsPackageBase.Content.Content> contents = new List<CmsPackageBase.Content.Content>();
            // Software must be non-null: this check sits outside the try below, so a file without
            // Software throws to the caller.
            if (registrationFile.Software.InstalledOs != null)
            {
                // The installed OS becomes the first content, ahead of every application. It gets
                // the fixed Id TREX_ARM_OS, its name as Description and its build as Version.
                contents.Add(new CmsPackageBase.Content.Content()
                {
                    Id = "TREX_ARM_OS",
                    Description = registrationFile.Software.InstalledOs.OsName,
                    Version = registrationFile.Software.InstalledOs.Build,
                    ContentTypeDetail = new ContentTypeDetail(CmsPackageBase.Content.ContentType.OS, null)
                });
            }

            // The empty catch covers the whole application loop, not each application. An
            // exception stops the loop: applications already added stay, the rest are dropped, and
            // nothing is logged. A null Applications list throws at Count and leaves only the OS
            // entry.
            try
            {
                if (registrationFile.Software.Applications.Count > 0)
                {
                    foreach (var application in registrationFile.Software.Applications)
                    {
                        CmsPackageBase.Content.Content content = Mapper.Map<Common.DataTransferObjects.Application, CmsPackageBase.Content.Content>(application);
                        List<CmsPackageBase.Content.Data> data = new List<CmsPackageBase.Content.Data>();

                        if ((application.Details != null) && (application.Details.Count() > 0))
                        {
                            foreach (var item in application.Details.ToList())
                            {
                                data.Add(new CmsPackageBase.Content.Data() { Key = item.Key, Value = item.Value });
                            }
                        }
                        // Items is always replaced, with an empty array when the application has
                        // no details, so items set by the mapper never survive. A mapped content
                        // without a ContentTypeDetail throws here and ends the loop through the
                        // catch.
                        content.ContentTypeDetail.Items = data.ToArray();
                       
                        contents.Add(content);
                    }
                }
            }
            catch (Exception)
            { }

            registrationInformation.PlatformInformation = platformInformation;
            registrationInformation.Contents = contents;
            return registrationInformation;
        }

        /// <summary>
        /// Method to map PlatformInformation to RegistrationInformation
        /// </summary>
        public static Common.DataTransferObjects.RegistrationFile MapRegistrationInformationToRegistrationFile(RegistrationInformation registrationInformation)
        {
            // The SystemAttributes and Software set by the mapper are overwritten at the end by
            // the hand-built values.
            Common.DataTransferObjects.RegistrationFile registrationFile = Mapper.Map<RegistrationInformation, Common.DataTransferObjects.RegistrationFile>(registrationInformation);
            Common.DataTransferObjects.SystemAttribute systemAttributes = Mapper.Map<PlatformInformation, Common.DataTransferObjects.SystemAttribute>(registrationInformation.PlatformInformation);

            Common.DataTransferObjects.Software software = new Common.DataTransferObjects.Software();
            List<Common.DataTransferObjects.Application> applications = new List<Common.DataTransferObjects.Application>();
            // Contents must be non-null, since Count is read without a check. An empty list gives
            // a Software with no applications.
            if (registrationInformation.Contents.Count > 0)
            {
                // Goes through MapContentImsToContents, so items that fail to map are logged and
                // left out of the application list instead of stopping the conversion.
                List<Common.DataTransferObjects.Content> contents = OrchestratorMapper.MapContentImsToContents(registrationInformation.Contents);
                foreach (var content in contents)
                {
                    // Only Id, Name, Publisher, ContentType and Version carry over; details and
                    // other content fields are not part of the Application built here.
                    applications.Add(new Common.DataTransferObjects.Application()
                    {
                        Id = content.Id,
                        Name = content.Name,
                        Publisher = content.Publisher,
                        Type = content.ContentType,
                        Version = content.Version
                    });
                }
            }

            software.Applications.AddRange(applications);

            registrationFile.SystemAttributes = systemAttributes;
            registrationFile.Software = software;

            return registrationFile;
        }

        /// <summary>
        /// Method to map Contents to Content Information Models
        /// </summary>
        public static RegistrationInformation MapContentToRegistrationInformation(string platformId, Common.DataTransferObjects.Content content)
        {
            var registrationInformation = new RegistrationInformation();
            // The single content is mapped first. For AnvaGeneral2 and SwappableHardware, its
            // Items are then rebuilt from ContentDetails with Key, Value and Detail, so Detail
            // survives here but not in MapContentsToContentIms.
            CmsPackageBase.Content.Content contentIm = Mapper.Map<Common.DataTransferObjects.Content, CmsPackageBase.Content.Content>(content);

            if (content.ContentType == ContentType.AnvaGeneral2 ||
                content.ContentType == ContentType.SwappableHardware)
            {
                // A null or empty ContentDetails leaves the mapped items unchanged.
                if (content.ContentDetails != null && content.ContentDetails.Any())
                {
                    contentIm.ContentTypeDetail.Items = content.ContentDetails.Select(
                        cd => new CmsPackageBase.Content.Data() { Key = cd.Key, Value = cd.Value, Detail = cd.Detail }).ToArray();
                }
            }
            
            List<CmsPackageBase.Content.Content> contents = new List<CmsPackageBase.Content.Content>();
            contents.Add(contentIm);

            registrationInformation.Contents = contents;
            // Name and SerialNumber both take platformId. SystemId is not set here, unlike in
            // MapActivationKeyToRegistrationInformation.
            registrationInformation.PlatformInformation = new PlatformInformation() { Name = platformId, SerialNumber = platformId };
            return registrationInformation;
        }

        /// <summary>
        /// Method to Map ActivationKey to Registration Information
        /// </summary>
        public static RegistrationInformation MapActivationKeyToRegistrationInformation(string platformId, string activationKey)
        {
            // Wraps the key in one RFActive content with no Id, carrying the key in Description.
            // platformId fills SystemId, Name and SerialNumber alike.
            var registrationInformation = new RegistrationInformation()
            {
                SystemId = platformId,
                PlatformInformation = new PlatformInformation()
                {
                    Name = platformId,
                    SerialNumber = platformId
                },
                Contents = new List<CmsPackageBase.Content.Content>()
                {
                    new CmsPackageBase.Content.Content()
                    {
                        Description = activationKey,
                        ContentTypeDetail = new ContentTypeDetail(CmsPackageBase.Content.ContentType.RFActive, null)
                    }
                }
            };
            return registrationInformation;
        }

        /// <summary>
        /// Method to map Swappable to RegistrationFile
        /// </summary>
        public static Common.DataTransferObjects.RegistrationFile MapSwappableToRegistrationFile(this Common.DataTransferObjects.Swappable swappable, Common.DataTransferObjects.RegistrationFile registrationFile)
        {
            // Builds a new registration file rather than editing either input. Time stamp, time
            // zone and regional settings come from the parent file, and identity comes from the
            // swappable's serial number.
            var swappableRegistrationFile = new Common.DataTransferObjects.RegistrationFile();
            swappableRegistrationFile.TimeStamp = registrationFile.TimeStamp;
            swappableRegistrationFile.TimeZone = registrationFile.TimeZone;
            swappableRegistrationFile.RegionalSettings = registrationFile.RegionalSettings;
            swappableRegistrationFile.SystemId = swappable.SerialNumber;
            // ParentPlatformId takes the parent's SerialNumber, so the parent file must have
            // SystemAttributes set or this throws. PlatformType is the fixed text SWAPPABLE.
            swappableRegistrationFile.SystemAttributes = new Common.DataTransferObjects.SystemAttribute()
            {
                Name = swappable.SerialNumber,
                SerialNumber = swappable.SerialNumber,
                Model = swappable.ModuleType.ToString(),
                ParentPlatformId = registrationFile.SystemAttributes.SerialNumber,
                PlatformType = "SWAPPABLE"
            };

            var swappableApplications = new List<Common.DataTransferObjects.Application>();
            // A null Applications list gives an empty software list rather than null. Each
            // application is copied into a new object with six fields, so later edits to the
            // result do not touch the swappable's applications.
            if (swappable.Applications != null)
            {
                foreach (var application in swappable.Applications)
                {
                    swappableApplications.Add(new Common.DataTransferObjects.Application()
                    {
                        Id = application.Id,
                        Name = application.Name,
                        InstalledDate = application.InstalledDate,
                        Publisher = application.Publisher,
                        Version = application.Version,
                        Type = application.Type
                    });
                }
            }

            swappableRegistrationFile.Software = new Common.DataTransferObjects.Software()
            {
                Applications = swappableApplications
            };

            return swappableRegistrationFile;
        }

        /// <summary>
        /// Method to Map User Context to Dordanor Authentication Credentials
        /// </summary>
        public static DordanorAuthenticationCredentials MapUserContextToDordanorAuthenticationCredentials(this object userContext)
        {
            DordanorAuthenticationCredentials dordanorAuthenticationCredentials = new DordanorAuthenticationCredentials();

            // The type test is exact. A null context, or an instance of a class derived from
            // UserContext, yields credentials with UserName and Password unset rather than an
            // exception.
            if (userContext != null && userContext.GetType() == typeof(Common.DataTransferObjects.UserContext))
            {
                dordanorAuthenticationCredentials.UserName = ((Common.DataTransferObjects.UserContext)userContext).UserName;
                dordanorAuthenticationCredentials.Password = ((Common.DataTransferObjects.UserContext)userContext).Password;
            }

            return dordanorAuthenticationCredentials;
        }
    }
}
