/*
 * Describes the system information read from a module in two forms. The struct gives the raw
 * layout for marshalling, and the class gives the managed form with ushort identifiers and string
 * text. ILibSystemMx has an overload of I2CGetSystemInformationMx for each form.
 */
namespace Velledex.Dragon.LibSystemMX.Interfaces
{
    public struct I2CSystemDataStruct
    {
        /// <summary>
        /// The fields are laid out in order with fixed inline arrays: 2+2+1+1+1+12+14 = 33 bytes in
        /// all.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] InitId;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ModuleId;
        public byte HwMajorVersion;
        public byte HwMinorVersion;
        public byte HwBuildNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] SerialNumber;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] DataOfProduction;
    };

    public class I2CSystemData
    {
        public ushort InitId { get; set; }
        public ushort ModuleId { get; set; }
        public byte HwMajorVersion { get; set; }
        public byte HwMinorVersion { get; set; }
        public byte HwBuildNumber { get; set; }
        public string SerialNumber;
        public string DataOfProduction;

        /// <summary>
        /// Zeroes every number and sets both strings to empty, so a fresh object has no null
        /// fields.
        /// </summary>
        public I2CSystemData()
        {
            this.InitId = 0;
            this.ModuleId = 0;
            this.HwMajorVersion = 0;
            this.HwMinorVersion = 0;
            this.HwBuildNumber = 0;
            this.SerialNumber = "";
            this.DataOfProduction = "";
        }
    }
}
