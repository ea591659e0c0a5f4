/*
 * Declares the coredll entry points and the action and control codes that HardwareInfoService
 * passes to them. Being internal, these imports can only be called from this assembly. Every
 * import sets SetLastError = true, so after a call fails a caller can read the error with
 * Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    internal static class Native
    {
        #region Members

        /// <summary>
        /// Callers pass the buffer size as uiParam and the unmanaged buffer as pvParam, and always
        /// pass 0 for fWinIni.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
        public static extern bool SystemParametersInfo(int uiAction, int uiParam, IntPtr pvParam, int fWinIni);

        public const int SpiGetBootmeName = 0x000105;

        public const int SpiGetOemInfo = 0x000102;

        public const int SpiGetPlatformManufacturer = 0x000106;

        public const int SpiGetPlatformName = 0x000104;

        public const int SpiGetProjectName = 0x000103;

        public const int SpiGetUuid = 0x000107;

        public const int SpiGetPlatformVersion = 0x0E0;

        /// <summary>
        /// Takes an optional input buffer and an output buffer with explicit sizes, and reports the
        /// number of bytes written through lpBytesReturned.
        /// </summary>
        [DllImport("coredll", EntryPoint = "KernelIoControl", SetLastError = true)]
        public static extern bool KernelIoControl(int dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned);

        public const int IoctlProcessorInformation = 0x01010064;

        /// <summary>
        /// Fills the managed struct directly through the out parameter, so its field layout must
        /// match the native one.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetSystemInfo", SetLastError = true)]
        public static extern void GetSystemInfo(out SystemInfo lpSystemInfo);

        [DllImport("coredll", EntryPoint = "GlobalMemoryStatus", SetLastError = true)]
        public static extern void GlobalMemoryStatus(out MemoryStatus lpBuffer);

        /// <summary>
        /// CharSet.Unicode marshals the directory path as UTF-16. The three out parameters receive
        /// 64-bit byte counts.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetDiskFreeSpaceEx", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out long lpFreeBytesAvailableToCaller, out long lpTotalNumberOfBytes, out long lpTotalNumberOfFreeBytes);

        #endregion Members
    }
}
