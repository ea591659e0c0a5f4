using System.Collections.Generic;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DdImportService.Models;

namespace Velledex.InPlant.Services.IPS.DdImportService
{
    /// <summary>
    /// Turns device description (DD) files into DD content packages.
    /// </summary>
    public interface IDdImportService
    {
        /// <summary>
        /// Builds the content package of the device or dictionary into outputDirectory, or into
        /// one subfolder per serial number when serial numbers are given.
        /// </summary>
        Status ImportDd(DeviceInfo deviceInfo, string outputDirectory, List<string> serialNumbers);

        /// <summary>
        /// Reads what the DD files' names and folders tell of the device.
        /// </summary>
        DeviceInfo GetDeviceInfo(List<string> files);

        /// <summary>
        /// Manufacturer identifiers and names, for one protocol when given.
        /// </summary>
        Dictionary<string, string> GetManufacturerList(string protocol);

        /// <summary>
        /// Extracts an FDI package; a successful status carries the device's DeviceInfo.
        /// </summary>
        Status GetInfoFromFdi(string path);
    }
}
