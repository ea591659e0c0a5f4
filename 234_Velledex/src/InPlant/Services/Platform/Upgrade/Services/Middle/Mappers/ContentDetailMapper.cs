using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle.Mappers
{
    /// <summary>
    /// Provides a service to map a collection of CMD-Package content data to an array of content detail records.
    /// </summary>
    public static class ContentDetailMapper
    {
        /// <summary>
        /// Maps a collection of CMD-Package content data to an array of Dragon device content detail 
        /// records.
        /// </summary>
        /// <param name="detailSource">The collection of CMD-Package content data to map.</param>
        /// <returns>
        /// The array of Dragon device content detail records.
        /// </returns>
        public static ContentDetail[] MapDdDetails(Data[] detailSource)
        {
            // ToDictionary throws ArgumentException if two items share a key, and a null Key
            // throws ArgumentNullException, so each key must appear at most once and be non-null.
            Dictionary<string, string> dataDictionary =
                detailSource.ToDictionary(item => item.Key, item => item.Value);

            List<ContentDetail> results = new List<ContentDetail>();

            // DD revision detail

            string dataValue;

            // The revision is copied as found, even when its value is null or empty; a missing key
            // simply adds no record.
            if (dataDictionary.TryGetValue("DdRevision", out dataValue))
            {
                results.Add(
                    new ContentDetail()
                        {
                            Key = "DdRevision",
                            Value = dataValue
                        });
            }

            // device model info detail

            string deviceType, deviceRevision;
            dataDictionary.TryGetValue("DeviceType", out deviceType);
            dataDictionary.TryGetValue("DeviceRevision", out deviceRevision);

            // Both parts must be non-empty or no model record is added; for example, type "X100"
            // with revision "3" gives "X100 Rev 3".
            if (!string.IsNullOrEmpty(deviceRevision) && !string.IsNullOrEmpty(deviceType))
            {
                results.Add(
                    new ContentDetail()
                        {
                            Key = "DeviceModelInfo",
                            Value = string.Format("{0} Rev {1}", deviceType, deviceRevision)
                        });
            }

            // protocol information detail

            string protocolName, protocolRevision;
            dataDictionary.TryGetValue("ProtocolName", out protocolName);
            dataDictionary.TryGetValue("ProtocolRevision", out protocolRevision);

            // Both parts must be non-empty; name "HART" with revision "7" gives "HART 7".
            if (!string.IsNullOrEmpty(protocolName) && !string.IsNullOrEmpty(protocolRevision))
            {
                results.Add(
                    new ContentDetail()
                        {
                            Key = "Protocol",
                            Value = string.Format("{0} {1}", protocolName, protocolRevision)
                        });
            }

            // Records come out in a fixed order: revision, model info, protocol, each present only
            // if its input passed.
            return results.ToArray();
        }

        /// <summary>
        /// Maps a collection of CMD-Package content data to an array of Dragon device license content
        /// detail records.
        /// </summary>
        /// <param name="detailSource">The collection of CMD-Package content data to map.</param>
        /// <returns>
        /// The array of Dragon device content detail records.
        /// </returns>
        public static ContentDetail[] MapLicenseDetails(Data[] detailSource)
        {
            // Duplicate or null keys throw here, as in MapDdDetails.
            Dictionary<string, string> dataDictionary =
                detailSource.ToDictionary(item => item.Key, item => item.Value);

            List<ContentDetail> results = new List<ContentDetail>();

            // license start date

            string startDate;

            // The start date is passed through as text, neither parsed nor validated.
            if (dataDictionary.TryGetValue("StartDate", out startDate))
            {
                results.Add(
                    new ContentDetail()
                    {
                        Key = "StartDate",
                        Value = startDate
                    });
            }

            // license duration days

            string durationDays;

            // The duration is passed through as text, so a non-numeric value is not rejected here.
            if (dataDictionary.TryGetValue("DurationDays", out durationDays))
            {
                results.Add(
                    new ContentDetail()
                    {
                        Key = "DurationDays",
                        Value = durationDays
                    });
            }

            return results.ToArray();
        }

        /// <summary>
        /// Gets information about DD manufacturer from CMS-Package content data.
        /// </summary>
        /// <param name="detailSource">The collection of CMD-Package content data to map.</param>
        /// <returns>
        /// The DD manufacturer content record.
        /// </returns>
        public static string GetDdManufacturer(Data[] detailSource)
        {
            // Duplicate or null keys throw here, as in the other mappers.
            Dictionary<string, string> dataDictionary =
                detailSource.ToDictionary(item => item.Key, item => item.Value);

            string result = string.Empty;
            
            // manufacturer information detail

            string manufacturerId, manufacturerName;
            dataDictionary.TryGetValue("ManufacturerId", out manufacturerId);
            dataDictionary.TryGetValue("ManufacturerName", out manufacturerName);

            // Returns an empty string unless both name and id are non-empty; name "Acme" with id
            // "26" gives "Acme (26)".
            if (!string.IsNullOrEmpty(manufacturerName) && !string.IsNullOrEmpty(manufacturerId))
            {
                result = string.Format("{0} ({1})", manufacturerName, manufacturerId);
            }

            return result;
        }
    }
}
