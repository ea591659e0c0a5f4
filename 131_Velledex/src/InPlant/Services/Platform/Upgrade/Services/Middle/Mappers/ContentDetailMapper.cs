/*
 * Turns raw key/value detail items from a CMS content entry into the ContentDetail arrays and
 * manufacturer string placed on content manifests. Each method first copies the items into a
 * dictionary keyed by Key, so duplicate keys or a null key make ToDictionary throw. Single keys
 * are copied through whenever present, while combined values (device model, protocol,
 * manufacturer) appear only when both parts are non-empty. Missing keys are dropped rather than
 * filled with defaults.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle.Mappers
{
    public static class ContentDetailMapper
    {
        /// <summary>
        /// Returns at most three details, always in the order DdRevision, DeviceModelInfo,
        /// Protocol; with DeviceType "X1" and DeviceRevision "3" the model entry reads "X1 Rev 3".
        /// </summary>
        public static ContentDetail[] MapDdDetails(Data[] detailSource)
        {
            string version;
            string deviceRevision;
            string deviceType;
            string protocolRevision;
            string protocolName;

            var sourceDictionary = detailSource.ToDictionary(item => item.Key, item => item.Value);
            var contentDetail = new List<ContentDetail>();

            // Added whenever the key exists, even if its value is empty, unlike the paired values
            // below.
            if (sourceDictionary.TryGetValue("DdRevision", out version))
            {
                contentDetail.Add(new ContentDetail { Key = "DdRevision", Value = version });
            }

            // TryGetValue leaves the out value null when the key is missing, so the IsNullOrEmpty
            // check covers both missing and empty parts.
            sourceDictionary.TryGetValue("DeviceType", out deviceType);
            sourceDictionary.TryGetValue("DeviceRevision", out deviceRevision);
            if (!string.IsNullOrEmpty(deviceRevision) && !string.IsNullOrEmpty(deviceType))
            {
                contentDetail.Add(new ContentDetail { Key = "DeviceModelInfo", Value = string.Format("{0} Rev {1}", deviceType, deviceRevision) });
            }

            sourceDictionary.TryGetValue("ProtocolName", out protocolName);
            sourceDictionary.TryGetValue("ProtocolRevision", out protocolRevision);
            if (!string.IsNullOrEmpty(protocolName) && !string.IsNullOrEmpty(protocolRevision))
            {
                // A name "Name" and revision "7" give "Name 7".
                contentDetail.Add(new ContentDetail { Key = "Protocol", Value = string.Format("{0} {1}", protocolName, protocolRevision) });
            }
            
            return contentDetail.ToArray();
        }

        /// <summary>
        /// StartDate and DurationDays are copied as text without parsing, and each is added when
        /// its key exists, even with an empty value.
        /// </summary>
        public static ContentDetail[] MapLicenseDetails(Data[] detailSource)
        {
            string startDate;
            string durationDays;

            var sourceDictionary = detailSource.ToDictionary(item => item.Key, item => item.Value);
            var contentDetail = new List<ContentDetail>();

            if (sourceDictionary.TryGetValue("StartDate", out startDate))
            {
                contentDetail.Add(new ContentDetail { Key = "StartDate", Value = startDate });
            }
            if (sourceDictionary.TryGetValue("DurationDays", out durationDays))
            {
                contentDetail.Add(new ContentDetail { Key = "DurationDays", Value = durationDays });
            }

            return contentDetail.ToArray();
        }

        /// <summary>
        /// Returns "name (id)", for example "Maker (42)", or string.Empty when either part is
        /// missing or empty.
        /// </summary>
        public static string GetDdManufacturer(Data[] detailSource)
        {
            var sourceDictionary = detailSource.ToDictionary(item => item.Key, item => item.Value);
            var manufacturer = string.Empty;

            string manfId;
            string manfName;

            sourceDictionary.TryGetValue("ManufacturerId", out manfId);
            sourceDictionary.TryGetValue("ManufacturerName", out manfName);

            if (!string.IsNullOrEmpty(manfName) && !string.IsNullOrEmpty(manfId))
            {
                manufacturer = string.Format("{0} ({1})", manfName, manfId);
            }

            return manufacturer;
        }
    }
}
