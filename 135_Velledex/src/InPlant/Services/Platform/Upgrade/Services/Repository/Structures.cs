/*
 * Mirrors the native store-enumeration and image-write structures for marshalling, and defines the
 * image types whose numbers are sent to the driver.
 */
using System.Runtime.InteropServices;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct StorageDeviceInfo
	{
		public uint Size;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeFunctions.PROFILENAMESIZE)]
		public string Profile;

		public uint DeviceClass;

		public uint DeviceType;

		public uint DeviceFlags;
	}


	/// <summary>
	/// Size must be set to the marshalled size before FindFirstStore is called, as OsStore does.
	/// The field order and the nested StorageDeviceInfo must match the native layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct StoreInfo
	{
		public int Size;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeFunctions.DEVICENAMESIZE)]
		public string DeviceName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeFunctions.STORENAMESIZE)]
		public string StoreName;

		public uint DeviceClass;

		public uint DeviceType;

		public StorageDeviceInfo Sdi;
		public uint DeviceFlags;

		public ulong NumSectors;
		public uint BytesPerSector;
		public ulong FreeSectors;
		public ulong BiggestPartCreatable;
		public FileTime Created;
		public FileTime LastModified;
		public uint Attributes;

		public uint PartitionCount;
		public uint MountCount;
	}

	/// <summary>
	/// A C# struct without a StructLayout attribute is still laid out sequentially, so this is
	/// three 32-bit ints in declared order.
	/// </summary>
	internal struct NandWrtImgInfo
	{
		public int ImgType;
		public int Index;
		public int ImgSizeUnit;
	}

	internal struct FileTime
	{
		public int LowDateTime;
		public int HighDateTime;
	}

	/// <summary>
	/// Image Type.
	/// </summary>
	public enum ImageType
	{
		/// <summary>
		/// These numbers are cast to int and sent as ImgType in the write header.
		/// </summary>
		Boot = 0,
		Nk = 1,
		NkBin = 2,
		Xldr = 3,
		Ipl = 4,
		BinDio = 5,
		Ros = 6,
		SplashScreen = 7,
		Configuration = 8,
		Md5 = 9,
		Unsupported = 10,
		/// <summary>
		/// The names the OS content repository uses for the same image types.
		/// </summary>
		IMAGE_INVALID = Unsupported,
		/// <summary>
		/// The aliases share values, so Enum.ToString on 1, for example, may print either Nk or
		/// IMAGE_NK.
		/// </summary>
		IMAGE_NK = Nk,
		IMAGE_EBOOT = Boot,
		IMAGE_ROS = Ros
	}
}
