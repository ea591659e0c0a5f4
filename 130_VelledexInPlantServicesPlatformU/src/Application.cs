using System;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents a content, which is a part of registration, that contains details about the application (e.g. Name, Type, InstalledDate, version)
    /// installed/present in the device.
    /// </summary>
    [Serializable]
    public class Application
    {
        /// <summary>
        /// Specify the Application Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Specify the Application name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Specify the Application content type: DeviceDescription, Firmware, Application, Os, KBA, Manuals, License, PdfFiles, Activation
        /// </summary>
        public ContentType Type { get; set; }

        /// <summary>
        /// Specify the publisher of the Application
        /// </summary>
        public string Publisher { get; set; }

        /// <summary>
        /// Specify the date that the Application has been installed on the device
        /// </summary>
        public string InstalledDate { get; set; }

        /// <summary>
        /// Specify the Application version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Specify the details of the Application
        /// </summary>
        public ContentDetail[] Details { get; set; }

        /// <summary>
        /// Id, Type and Details are left out, so two entries with the same name, publisher, date
        /// and version print the same. A null field prints as an empty slot, for example "Scanner -
        /// - 2020-01-01 - 1.2".
        /// </summary>
        public override string ToString()
        {
            // InstalledDate is a string here, so it prints exactly as it was stored, with no date
            // formatting.
            return string.Format("{0} - {1} - {2} - {3}", Name, Publisher, InstalledDate, Version);
        }
    }
}
