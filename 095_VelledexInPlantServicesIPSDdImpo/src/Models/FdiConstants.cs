/*
 * Shared string constants for importing FDI packages: XML element tags matched in text, file and
 * folder names inside a package, local extract paths, and communication profile names grouped by
 * protocol family.
 */
using System.Collections.Generic;
namespace Velledex.InPlant.Services.IPS.DdImportService.Models
{
    /// <summary>
    /// File path and other constant links needed while DD Import.
    /// </summary>
    public static class FdiConstants
    {
        /// <summary>
        /// Each tag includes its angle brackets, so it matches an opening element literally.
        /// </summary>
        public static string ManufacturerNameTag = "<ManufacturerName>";
        public static string ManufacturerIdTag = "<Manufacturer>";
        public static string DeviceNameTag = "<value>";
        public static string DeviceTypeTag = "<DeviceModel>";
        public static string ProtocolTag = "<CommunicationProfile>";

        public static string CatalogFile = "CATALOG.XML";

        public static string CffExtension = ".CFF";

        public static string EddFolder = "/EDD/";

        public static string AttachmentsFolder = "/ATTACHMENTS/";

        public static string FdiRootExtractPath = "DdImportFdi";

        public static string FdiPackagePath = "fdipackage";

        /// <summary>
        /// Extract paths are relative and backslash-separated, unlike the slash-wrapped package
        /// folders above.
        /// </summary>
        public static string FdiDeviceExtractPath = "fdipackage\\edd";

        public static string AttachmentExtractPath = "fdipackage\\attachments";

        public static string HartFsk = "hart_fsk";

        public static string HartWireless = "hart_wirelesshart";

        public static string Ffh1 = "foundation_h1";

        public static List<string> HartList = new List<string> { HartFsk, HartWireless };

        public static List<string> FfList = new List<string> { Ffh1 };


    }
}
