using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Small helpers the work items share.
    /// </summary>
    public static class OrchestratorWorkItemHelper
    {
        /// <summary>
        /// A TREX platform id carries the unit's model prefix "Trex" where its serial number
        /// carries "2101": "Trex-07" is serial number "2101-07". Other ids are serial numbers as
        /// they stand.
        /// </summary>
        public static string ResolveToSerialNumber(string platformId)
        {
            return platformId == null ? null : platformId.Replace("Trex", "2101");
        }

        /// <summary>
        /// The registration file of a platform that could not be asked for its own: its id and
        /// serial number, no software and not activated. A PC is its own serial number.
        /// </summary>
        public static RegistrationFile BuildDefaultRegistrationFile(string platformId, string platformType = "")
        {
            var isPc = string.Equals(platformType, "PC", StringComparison.OrdinalIgnoreCase);
            return new RegistrationFile
            {
                TimeStamp = DateTime.Now.ToUniversalTime().ToString("s"),
                TimeZone = TimeZoneInfo.Local.Id,
                SystemId = platformId,
                SystemAttributes = new SystemAttribute
                {
                    Name = platformId,
                    SerialNumber = isPc ? platformId : ResolveToSerialNumber(platformId),
                    PlatformType = platformType
                },
                Software = new Software { Applications = new List<Application>() },
                Swappables = new List<Swappable>(),
                RegistrationFlag = false
            };
        }

        /// <summary>
        /// The major and minor parts of a version: "2.4.7" gives "2.4".
        /// </summary>
        public static string GetVersionMajorMinor(this string version)
        {
            return version == null ? null : string.Join(".", version.Split('.').Take(2));
        }
    }
}
