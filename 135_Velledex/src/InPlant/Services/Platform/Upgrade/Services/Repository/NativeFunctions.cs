/*
 * Declares the Windows CE Coredll.dll entry points that OsStore uses to find the NAND store, open
 * it and drive its vendor image-write IOCTLs. Every import sets SetLastError so that a failed call
 * can be followed by Marshal.GetLastWin32Error. DeviceIoControl is imported three times under
 * different managed names, each with the buffer types that one IOCTL needs.
 */
using System;
using System.Runtime.InteropServices;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
	internal class NativeFunctions
	{
		/// <summary>
		/// Character counts for the fixed-length Unicode name fields marshalled in Structures. A
		/// count that differs from the native layout shifts every later field.
		/// </summary>
		internal const int DEVICENAMESIZE = 8;
		internal const int STORENAMESIZE = 32;
		internal const int PROFILENAMESIZE = 32;
		internal const uint IOCTL_DISK_VENDOR_WRITE_IMAGE = 0x72044;
		internal const uint IOCTL_DISK_VENDOR_END_WRITE_IMAGE = 0x72048;
		internal const uint IOCTL_DISK_VENDOR_GET_IMGINFO = 0x72030;

		/// <summary>
		/// The value the store functions return on failure. Callers compare handles against it
		/// rather than against zero.
		/// </summary>
		internal static readonly IntPtr InvalidHandle = new IntPtr(-1);

		
		[DllImport("Coredll.dll", EntryPoint = "FindCloseStore", SetLastError = true)]
		internal static extern bool FindCloseStore(IntPtr hSearch);

		
		[DllImport("Coredll.dll", EntryPoint = "FindFirstStore", SetLastError = true)]
		internal static extern IntPtr FindFirstStore(ref StoreInfo pStoreInfo);

		
		[DllImport("Coredll.dll", EntryPoint = "FindNextStore", SetLastError = true)]
		internal static extern bool FindNextStore(IntPtr hSearch, ref StoreInfo pStoreInfo);
		
		
		[DllImport("Coredll.dll", EntryPoint = "OpenStore", SetLastError = true, CharSet = CharSet.Unicode)]
		internal static extern IntPtr OpenStore(string szDeviceName);
		[DllImport("Coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr hObject);
		
		
		/// <summary>
		/// The get-info form sends no input and has the driver fill a NandWrtImgInfo. The write
		/// form sends that header as input and the image chunk in the byte array. The end form
		/// sends only the header.
		/// </summary>
		[DllImport("Coredll.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
		internal static extern bool DeviceIoControlGetImgInfo(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize, ref NandWrtImgInfo lpOutBuffer, int nOutBufferSize, uint lpBytesReturned, IntPtr lpOverlapped);

		[DllImport("Coredll.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
		internal static extern bool DeviceIoControlWriteImage(IntPtr hDevice, uint dwIoControlCode, ref NandWrtImgInfo lpInBuffer, int nInBufferSize, byte[] lpOutBuffer, int nOutBufferSize, uint lpBytesReturned, IntPtr lpOverlapped);

		[DllImport("Coredll.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
		internal static extern bool DeviceIoControlEndWriteImage(IntPtr hDevice, uint dwIoControlCode, ref NandWrtImgInfo lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, uint lpBytesReturned, IntPtr lpOverlapped);
	}
}
