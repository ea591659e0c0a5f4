using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// A device description installed on the platform, as the registry reports it.
    /// </summary>
    [Serializable]
    public class DeviceInfoMetaData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Publisher { get; set; }

        public string InstalledDate { get; set; }

        public string DdRev { get; set; }
    }
}
