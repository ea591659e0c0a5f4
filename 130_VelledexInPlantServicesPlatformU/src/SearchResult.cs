using System;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// This type holds the details of a content found for a device.
    /// </summary>
    [Serializable]
    public class SearchResult
    {
        /// <summary>
        /// Device Id. 
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Product Internal Code
        /// </summary>
        public string ProductInternalCode { get; set; }

        /// <summary>
        /// Content Id
        /// </summary>
        public string ContentId { get; set; }

        /// <summary>
        /// Content Number
        /// </summary>
        public string ContentNumber { get; set; }

        /// <summary>
        /// Content Description
        /// </summary>
        public string ContentDescription { get; set; }

        /// <summary>
        ///  Content Type: DeviceDescription, Firmware, Application, Os, KBA, Manuals, License, PdfFiles, Activation.
        /// </summary>
        public ContentType ContentType { get; set; }

        /// <summary>
        /// Content Location Url used by the device to download the file from the server.
        /// </summary>
        public string ContentLocationUrl { get; set; }

        /// <summary>
        /// Content Published Date
        /// </summary>
        public DateTime ContentPublishedDate { get; set; }
    }
}
