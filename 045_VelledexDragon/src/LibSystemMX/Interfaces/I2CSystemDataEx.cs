/*
 * Extended form of the system information, with the same fields as I2CSystemData plus a 15-byte
 * module serial number. The struct is the raw layout and the class is the managed form.
 * I2CGetSystemInformationExMx has an overload for each, and the struct overload also takes a size
 * in bytes.
 */
namespace Velledex.Dragon.LibSystemMX.Interfaces
{
	public struct I2CSystemDataExStruct
	{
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
		/// <summary>
		/// Adding this array brings the layout to 33+15 = 48 bytes.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 15)]
		public byte[] ModuleSerialNumber;
	};

	public class I2CSystemDataEx
	{
		public ushort InitId { get; set; }
		public ushort ModuleId { get; set; }
		public byte HwMajorVersion { get; set; }
		public byte HwMinorVersion { get; set; }
		public byte HwBuildNumber { get; set; }
		public string SerialNumber;
		public string DataOfProduction;
		public string ModuleSerialNumber;

		/// <summary>
		/// Zeroes every number and sets all three strings to empty, so a fresh object has no null
		/// fields.
		/// </summary>
		public I2CSystemDataEx()
		{
			this.InitId = 0;
			this.ModuleId = 0;
			this.HwMajorVersion = 0;
			this.HwMinorVersion = 0;
			this.HwBuildNumber = 0;
			this.SerialNumber = "";
			this.DataOfProduction = "";
			this.ModuleSerialNumber = "";
		}
	}
}
