/*
 * Wraps the Windows file-mapping, handle and virtual-memory calls, importing each one from coredll
 * for Windows CE and from kernel32 for the desktop. The public wrappers test
 * Environment.OSVersion.Platform on every call and forward to the matching import, so callers such
 * as Section use one API on both platforms. OpenFileMapping and the security-descriptor conversion
 * are bound only for the desktop. DetermineRegionSize also picks a 32- or 64-bit result layout and
 * turns a failed query into a Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Velledex.PlatformComm.Infrastructure.Common
{
	internal static class Native
	{
		/// <summary>
		/// SetLastError = true on these imports lets Marshal.GetLastWin32Error read the failure
		/// code after a call returns.
		/// </summary>
		[DllImport("coredll", EntryPoint = "CreateFileMapping", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr CreateFileMappingCe(
			IntPtr hFile, // handle to file to map
			IntPtr lpAttributes, // optional security attributes
			int flProtect, // protection for mapping object
			int dwMaximumSizeHigh, // high-order 32 bits of object size
			int dwMaximumSizeLow, // low-order 32 bits of object size
			string lpName // name of file-mapping object
			);

		[DllImport("coredll", EntryPoint = "MapViewOfFile", SetLastError = true)]
		private static extern IntPtr MapViewOfFileCe(
			IntPtr hFileMappingObject, // file-mapping object to map into address space
			int dwDesiredAccess, // access mode
			int dwFileOffsetHigh, // high-order 32 bits of file offset
			int dwFileOffsetLow, // low-order 32 bits of file offset
			int dwNumberOfBytesToMap // number of bytes to map
			);

        [DllImport("coredll", EntryPoint = "UnmapViewOfFile", SetLastError = true)]
		private static extern bool UnmapViewOfFileCe(IntPtr lpBaseAddress);

		[DllImport("coredll", EntryPoint = "CloseHandle", SetLastError = true)]
		private static extern bool CloseHandleCe(IntPtr hObject);

		/// <summary>
		/// The CE query is bound only to the 32-bit result layout.
		/// </summary>
		[DllImport("coredll", EntryPoint = "VirtualQuery", SetLastError = true)]
		private static extern int VirtualQueryCe(
			IntPtr lpAddress,
			out MemoryBasicInformation32 lpBuffer,
			int dwLength
			);


        /// <summary>
        /// The desktop imports have the same signatures as the CE ones, so the wrappers below pass
        /// their arguments straight through.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "CreateFileMapping", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFileMappingDesktop(
            IntPtr hFile, // handle to file to map
            IntPtr lpAttributes, // optional security attributes
            int flProtect, // protection for mapping object
            int dwMaximumSizeHigh, // high-order 32 bits of object size
            int dwMaximumSizeLow, // low-order 32 bits of object size
            string lpName // name of file-mapping object
            );

        [DllImport("kernel32", EntryPoint = "OpenFileMapping", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenFileMappingDesktop(int dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32", EntryPoint = "MapViewOfFile", SetLastError = true)]
        private static extern IntPtr MapViewOfFileDesktop(
            IntPtr hFileMappingObject, // file-mapping object to map into address space
            int dwDesiredAccess, // access mode
            int dwFileOffsetHigh, // high-order 32 bits of file offset
            int dwFileOffsetLow, // low-order 32 bits of file offset
            int dwNumberOfBytesToMap // number of bytes to map
            );

        [DllImport("kernel32", EntryPoint = "UnmapViewOfFile", SetLastError = true)]
        private static extern bool UnmapViewOfFileDesktop(IntPtr lpBaseAddress);

        [DllImport("kernel32", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandleDesktop(IntPtr hObject);

        /// <summary>
        /// These two bindings of the same entry point differ only in the out struct, so the
        /// marshaller fills whichever layout matches the process pointer size.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "VirtualQuery", SetLastError = true)]
        private static extern int VirtualQueryDesktop32(
            IntPtr lpAddress,
            out MemoryBasicInformation32 lpBuffer,
            int dwLength
            );

        [DllImport("kernel32", EntryPoint = "VirtualQuery", SetLastError = true)]
        private static extern int VirtualQueryDesktop64(
            IntPtr lpAddress,
            out MemoryBasicInformation64 lpBuffer,
            int dwLength
            );

        /// <summary>
        /// This import is public because SecurityAttributesBuilder calls it directly. The
        /// descriptor comes back through the out pointer and its byte size through
        /// securityDescriptorSize.
        /// </summary>
        [DllImport("Advapi32", EntryPoint = "ConvertStringSecurityDescriptorToSecurityDescriptor", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string stringSecurityDescriptor, 
                                                                                      int stringSdRevision,
                                                                                      out IntPtr securityDescriptor, 
                                                                                      out int securityDescriptorSize);
		/// <summary>
		/// The platform test runs on every call and is not cached, and every non-CE platform goes
		/// to kernel32.
		/// </summary>
		public static IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, int flProtect, int dwMaximumSizeHigh, int dwMaximumSizeLow, string lpName)
		{
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
                return CreateFileMappingDesktop(hFile, lpAttributes, flProtect, dwMaximumSizeHigh, dwMaximumSizeLow, lpName);
            return CreateFileMappingCe(hFile, lpAttributes, flProtect, dwMaximumSizeHigh, dwMaximumSizeLow, lpName);
		}

        /// <summary>
        /// There is no platform check because only a kernel32 binding exists. On Windows CE,
        /// Section.Open calls CreateFileMapping instead.
        /// </summary>
        public static IntPtr OpenFileMapping(int dwDesiredAccess, bool bInheritHandle, string lpName)
        {
            return OpenFileMappingDesktop(dwDesiredAccess, bInheritHandle, lpName);
        }

        public static IntPtr MapViewOfFile(IntPtr hFileMappingObject, int dwDesiredAccess, int dwFileOffsetHigh, int dwFileOffsetLow, int dwNumberOfBytesToMap)
        {
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
                return MapViewOfFileDesktop(hFileMappingObject, dwDesiredAccess, dwFileOffsetHigh, dwFileOffsetLow, dwNumberOfBytesToMap);
            return MapViewOfFileCe(hFileMappingObject, dwDesiredAccess, dwFileOffsetHigh, dwFileOffsetLow, dwNumberOfBytesToMap);
        }

        public static bool UnmapViewOfFile(IntPtr lpBaseAddress)
        {
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
                return UnmapViewOfFileDesktop(lpBaseAddress);
            return UnmapViewOfFileCe(lpBaseAddress);
        }

        /// <summary>
        /// Section calls this to close the mapping handle after it unmaps the view.
        /// </summary>
        public static bool CloseHandle(IntPtr hObject)
        {
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
                return CloseHandleDesktop(hObject);
            return CloseHandleCe(hObject);
        }

		/// <summary>
		/// Returns the size in bytes of the memory region that contains lpAddress, or throws.
		/// VirtualQuery returns the number of bytes it wrote and 0 on failure, so a nonzero return
		/// is the success test.
		/// </summary>
		public static int DetermineRegionSize(IntPtr lpAddress)
		{
			// The value -1 means no query succeeded. Every branch leaves it unchanged on failure,
			// which triggers the exception below.
			int result = -1;

			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				MemoryBasicInformation32 info32;
				if (VirtualQueryCe(lpAddress, out info32, Marshal.SizeOf(typeof(MemoryBasicInformation32))) != 0)
					result = info32.RegionSize;
			}
			else if (IntPtr.Size == 4)
			{
				MemoryBasicInformation32 info32;
				if (VirtualQueryDesktop32(lpAddress, out info32, Marshal.SizeOf(typeof(MemoryBasicInformation32))) != 0)
					result = info32.RegionSize;
			}
			else
			{
				MemoryBasicInformation64 info64;
				if (VirtualQueryDesktop64(lpAddress, out info64, Marshal.SizeOf(typeof(MemoryBasicInformation64))) != 0)
					result = checked((int)info64.RegionSize);
			}
			
			// GetLastWin32Error reads the code that the failed VirtualQuery left behind, which is
			// kept because its import sets SetLastError.
			if (result == -1)
				throw new Win32Exception(Marshal.GetLastWin32Error(), "Couldn't query virtual memory");

			return result;
		}
	}
}
