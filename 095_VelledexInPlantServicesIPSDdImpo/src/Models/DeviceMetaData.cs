namespace Velledex.InPlant.Services.IPS.DdImportService.Models
{
    /// <summary>
    /// The display names a .devinfo file gives the device package reader: the manufacturer's and
    /// the device's.
    /// </summary>
    public class DeviceMetaData
    {
        public string Manufacturer { get; set; }

        public string Device { get; set; }
    }
}
