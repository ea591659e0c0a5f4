/*
 * Reads device hardware and platform details through the coredll imports in Native and exposes
 * them as read-only properties of IHardwareInfoService. Most properties follow one pattern:
 * allocate an unmanaged buffer, have SystemParametersInfo or KernelIoControl fill it, convert it
 * to a string or struct, and free the buffer in a finally block. On failure they log the last
 * Win32 error and throw Win32Exception. Nothing is cached, so each property read repeats its
 * query. The structs at the end mirror native layouts and are marshaled in their declared field
 * order.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Microsoft.Win32;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    public class HardwareInfoService : IHardwareInfoService
    {
        #region Members

        /// <summary>
        /// Size in bytes, passed both to AllocCoTaskMem and as the uiParam buffer length. Because
        /// the text is read back as UTF-16, 100 bytes hold 50 chars, which is 49 characters plus
        /// the terminating null.
        /// </summary>
        private const int DefaultStringBufferSize = 100;

        /// <summary>
        /// Taken once from LogManager.Logger in the constructor and shared by every property read.
        /// </summary>
        private readonly ILog _log;

        #endregion Members

        #region Constructors

        public HardwareInfoService()
        {
            _log = LogManager.Logger;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns a constant string; no native call or logging takes place.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return "TREX21000001";
            }
        }

        /// <summary>
        /// Passes the SpiGetBootmeName action with a 100-byte buffer and reads the result back as a
        /// UTF-16 string. The OEM info, manufacturer and project name properties repeat this
        /// sequence and differ only in the action code and messages.
        /// </summary>
        public string BootmeName
        {
            get
            {
                _log.Trace("Retrieving the Bootme name");
                // Failure throws, so the empty initial value is never returned.
                string result = string.Empty;
                // Starting at IntPtr.Zero lets the finally block tell whether allocation happened;
                // if AllocCoTaskMem itself throws, there is nothing to free.
                var
                    outBuffer = IntPtr.Zero;
                try
                {
                    outBuffer = Marshal.AllocCoTaskMem(DefaultStringBufferSize);
                    bool
                        status = Native.SystemParametersInfo(Native.SpiGetBootmeName, DefaultStringBufferSize, outBuffer, 0);
                    if (status)
                    {
                        // Reads characters up to the first null, so the string is cut at the
                        // terminator the native call wrote.
                        result = Marshal.PtrToStringUni(outBuffer);
                        _log.Trace("The Bootme name has been retrieved: {0}", result);
                    }
                    else
                    {
                        // The error code can be read here because the import declares SetLastError
                        // = true. It is captured before logging so that later calls cannot
                        // overwrite it.
                        int
                            errorCode = Marshal.GetLastWin32Error();
                        _log.Error("Failed to retrieve the Bootme name. Last error: {0}", errorCode);
                        throw new Win32Exception(errorCode, "Failed to get the BOOTME name");
                    }
                }
                finally
                {
                    // Runs on both the success path and the throw path, so the buffer is released
                    // exactly once either way.
                    if (outBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outBuffer);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same allocate, query, convert and free sequence as BootmeName, using the SpiGetOemInfo
        /// action.
        /// </summary>
        public string OemInfo
        {
            get
            {
                _log.Trace("Retrieving the OEM info");
                string result = string.Empty;
                var
                    outBuffer = IntPtr.Zero;
                try
                {
                    outBuffer = Marshal.AllocCoTaskMem(DefaultStringBufferSize);
                    bool
                        status = Native.SystemParametersInfo(Native.SpiGetOemInfo, DefaultStringBufferSize, outBuffer, 0);
                    if (status)
                    {
                        result = Marshal.PtrToStringUni(outBuffer);
                        _log.Trace("The OEM info has been retrieved: {0}", result);
                    }
                    else
                    {
                        int
                            errorCode = Marshal.GetLastWin32Error();
                        _log.Error("Failed to retrieve the OEM info. Last error: {0}", errorCode);
                        throw new Win32Exception(errorCode, "Failed to get the OEM info");
                    }
                }
                finally
                {
                    if (outBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outBuffer);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same sequence as BootmeName, using the SpiGetPlatformManufacturer action.
        /// </summary>
        public string PlatformManufacturer
        {
            get
            {
                _log.Trace("Retrieving the platform manufacturer");
                string result = string.Empty;
                var
                    outBuffer = IntPtr.Zero;
                try
                {
                    outBuffer = Marshal.AllocCoTaskMem(DefaultStringBufferSize);
                    bool
                        status = Native.SystemParametersInfo(Native.SpiGetPlatformManufacturer, DefaultStringBufferSize, outBuffer, 0);
                    if (status)
                    {
                        result = Marshal.PtrToStringUni(outBuffer);
                        _log.Trace("The platform manufacturer has been retrieved: {0}", result);
                    }
                    else
                    {
                        int
                            errorCode = Marshal.GetLastWin32Error();
                        _log.Error("Failed to retrieve the platform manufacturer. Last error: {0}", errorCode);
                        throw new Win32Exception(errorCode, "Failed to get the platform manufacturer");
                    }
                }
                finally
                {
                    if (outBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outBuffer);
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// Delegates to PlatformManager and makes no native call or log entry here.
        /// </summary>
        public string PlatformName
        {
            get
            {
                return PlatformManager.LocalPlatformName;
            }
        }


        /// <summary>
        /// Delegates to PlatformManager in the same way as PlatformName.
        /// </summary>
        public string PlatformFriendlyName
        {
            get
            {
                return PlatformManager.LocalFriendlyPlatformName;
            }
        }


        /// <summary>
        /// The buffer is sized to the marshaled PlatformVersion, which is two ints or 8 bytes, and
        /// that size is passed as uiParam. PtrToStructure then copies dwMajor and then dwMinor out
        /// of the buffer in declaration order.
        /// </summary>
        public PlatformVersion PlatformVersion
        {
            get
            {
                _log.Trace("Retrieving the platform version");
                var
                    result = new PlatformVersion();
                var
                    outBuffer = IntPtr.Zero;
                try
                {
                    outBuffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(PlatformVersion)));
                    bool
                        status = Native.SystemParametersInfo(Native.SpiGetPlatformVersion, Marshal.SizeOf(typeof(PlatformVersion)), outBuffer, 0);
                    if (status)
                    {
                        result = (PlatformVersion)Marshal.PtrToStructure(outBuffer, typeof(PlatformVersion));
                        _log.Trace("The platform version has been retrieved: {0}", result);
                    }
                    else
                    {
                        int
                            errorCode = Marshal.GetLastWin32Error();
                        _log.Error("Failed to retrieve the platform version. Last error: {0}", errorCode);
                        throw new Win32Exception(errorCode, "Failed to get the platform version");
                    }
                }
                finally
                {
                    if (outBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outBuffer);
                    }
                }
                return result;
            }
        }

        public string PlatformOsBuild
        {
            get
            {
                
                // Registry.GetValue returns the "<not set>" default when the key exists but has no
                // OsVersion value, and returns null when the key itself is missing. A value stored
                // with a non-string type would make the cast throw InvalidCastException.
                return (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Platform", "OsVersion", "<not set>");
            }
        }

        /// <summary>
        /// Same sequence as BootmeName, using the SpiGetProjectName action.
        /// </summary>
        public string ProjectName
        {
            get
            {
                _log.Trace("Retrieving the project name");
                string result = string.Empty;
                var
                    outBuffer = IntPtr.Zero;
                try
                {
                    outBuffer = Marshal.AllocCoTaskMem(DefaultStringBufferSize);
                    bool
                        status = Native.SystemParametersInfo(Native.SpiGetProjectName, DefaultStringBufferSize, outBuffer, 0);
                    if (status)
                    {
                        result = Marshal.PtrToStringUni(outBuffer);
                        _log.Trace("The project name has been retrieved: {0}", result);
                    }
                    else
                    {
                        int
                            errorCode = Marshal.GetLastWin32Error();
                        _log.Error("Failed to retrieve the project name. Last error: {0}", errorCode);
                        throw new Win32Exception(errorCode, "Failed to get the project name");
                    }
                }
                finally
                {
                    if (outBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outBuffer);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The buffer is 16 bytes, the marshaled size of Guid, and the bytes are copied directly
        /// into a Guid. The Guid.Empty start value is never returned, because failure throws.
        /// </summary>
        public Guid Uuid
        {
            get
            {
                _log.Trace("Retrieving the UUID");
                var
                    result = Guid.Empty;
                var
                    outBuffer = IntPtr.Zero;
                try
                {
                    outBuffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Guid)));
                    bool
                        status = Native.SystemParametersInfo(Native.SpiGetUuid, Marshal.SizeOf(typeof(Guid)), outBuffer, 0);
                    if (status)
                    {
                        result = (Guid)Marshal.PtrToStructure(outBuffer, typeof(Guid));
                        _log.Trace("The UUID has been retrieved: {0}", result);
                    }
                    else
                    {
                        int
                            errorCode = Marshal.GetLastWin32Error();
                        _log.Error("Failed to retrieve the UUID. Last error: {0}", errorCode);
                        throw new Win32Exception(errorCode, "Failed to get the UUID");
                    }
                }
                finally
                {
                    if (outBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outBuffer);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Uses KernelIoControl with no input buffer (IntPtr.Zero and size 0). The output buffer is
        /// sized to the marshaled ProcessorInfo, including its inline fixed-length strings.
        /// </summary>
        public ProcessorInfo ProcessorInfo
        {
            get
            {
                _log.Trace("Retrieving the processor info");
                var
                    result = new ProcessorInfo();
                var
                    outBuffer = IntPtr.Zero;
                try
                {
                    outBuffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(ProcessorInfo)));
                    // Required by the import's out parameter. The struct is read from the whole
                    // buffer without consulting this count.
                    int bytesReturned;
                    bool
                        status = Native.KernelIoControl(Native.IoctlProcessorInformation, IntPtr.Zero, 0, outBuffer, Marshal.SizeOf(typeof(ProcessorInfo)), out bytesReturned);
                    if (status)
                    {
                        result = (ProcessorInfo)Marshal.PtrToStructure(outBuffer, typeof(ProcessorInfo));
                        _log.Trace("The processor info has been retrieved: {0}", result);
                    }
                    else
                    {
                        int
                            errorCode = Marshal.GetLastWin32Error();
                        _log.Error("Failed to retrieve the processor info. Last error: {0}", errorCode);
                        throw new Win32Exception(errorCode, "Failed to get the processor info");
                    }
                }
                finally
                {
                    if (outBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(outBuffer);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// GetSystemInfo returns void, so this property has no failure branch, no buffer to manage
        /// and no exception path. The struct is filled directly through the out parameter.
        /// </summary>
        public SystemInfo SystemInfo
        {
            get
            {
                _log.Trace("Retrieving the system info");
                SystemInfo
                    result;
                Native.GetSystemInfo(out result);
                _log.Trace("The system info has been retrieved: {0}", result);
                return result;
            }
        }

        /// <summary>
        /// Like SystemInfo, the native call returns nothing, so the struct is returned as filled
        /// with no error check.
        /// </summary>
        public MemoryStatus MemoryStatus
        {
            get
            {
                _log.Trace("Retrieving the memory status");
                MemoryStatus
                    result;
                Native.GlobalMemoryStatus(out result);
                _log.Trace("The memory status has been retrieved: {0}", result);
                return result;
            }
        }

        /// <summary>
        /// Queries the root path "\\" and returns only the total size. Each disk property makes its
        /// own call, so a total and a free value read one after another can come from different
        /// moments.
        /// </summary>
        public long HardDriveTotalBytes
        {
            get
            {
                _log.Trace("Retrieving the number of hard drive total bytes");
                long
                    freeBytesAvailableToCaller = 0;
                long
                    totalNumberOfBytes = 0;
                long
                    totalNumberOfFreeBytes = 0;
                bool
                    gotSpace = Native.GetDiskFreeSpaceEx("\\", out freeBytesAvailableToCaller, out totalNumberOfBytes, out totalNumberOfFreeBytes);
                if (!gotSpace)
                {
                    int
                        errorCode = Marshal.GetLastWin32Error();
                    _log.Error("Failed to retrieve the number of hard drive total bytes. Last error: {0}", errorCode);
                    throw new Win32Exception(errorCode, "Failed to get free disk space");
                }
                _log.Trace("The number of hard drive total bytes has been retrieved: {0}", totalNumberOfBytes);
                return totalNumberOfBytes;
            }
        }

        /// <summary>
        /// Returns the total free bytes on the volume, not freeBytesAvailableToCaller, which can be
        /// smaller when per-user limits apply.
        /// </summary>
        public long HardDriveFreeBytes
        {
            get
            {
                _log.Trace("Retrieving the number of hard drive free bytes");
                long
                    freeBytesAvailableToCaller = 0;
                long
                    totalNumberOfBytes = 0;
                long
                    totalNumberOfFreeBytes = 0;
                bool
                    gotSpace = Native.GetDiskFreeSpaceEx("\\", out freeBytesAvailableToCaller, out totalNumberOfBytes, out totalNumberOfFreeBytes);
                if (!gotSpace)
                {
                    int
                        errorCode = Marshal.GetLastWin32Error();
                    _log.Error("Failed to retrieve the number of hard drive free bytes. Last error: {0}", errorCode);
                    throw new Win32Exception(errorCode, "Failed to get free disk space");
                }
                _log.Trace("The number of hard drive free bytes has been retrieved: {0}", totalNumberOfFreeBytes);
                return totalNumberOfFreeBytes;
            }
        }

        #endregion Properties
    }

    /// <summary>
    /// Eight ints laid out in the native order that GlobalMemoryStatus fills. In the format string,
    /// the doubled braces produce literal braces, so ToString gives text such as "{32; 45; ...}"
    /// with all eight values separated by semicolons.
    /// </summary>
    public struct MemoryStatus
    {
        public int dwLength;
        public int dwMemoryLoad;
        public int dwTotalPhys;
        public int dwAvailPhys;
        public int dwTotalPageFile;
        public int dwAvailPageFile;
        public int dwTotalVirtual;
        public int dwAvailVirtual;

        public override string ToString()
        {
            return string.Format("{{{0}; {1}; {2}; {3}; {4}; {5}; {6}; {7}}}", dwLength, dwMemoryLoad, dwTotalPhys, dwAvailPhys, dwTotalPageFile, dwAvailPageFile, dwTotalVirtual, dwAvailVirtual);
        }
    }

    /// <summary>
    /// Two ints in native order; for example, major 5 and minor 2 format as "{5.2}".
    /// </summary>
    public struct PlatformVersion
    {
        public int dwMajor;
        public int dwMinor;

        public override string ToString()
        {
            return string.Format("{{{0}.{1}}}", dwMajor, dwMinor);
        }
    }

    /// <summary>
    /// The ByValTStr fields are fixed-length inline character arrays of 40, 40, 100 and 100. Their
    /// order and sizes decide both Marshal.SizeOf and where PtrToStructure reads each field, so
    /// they must match the native layout.
    /// </summary>
    public struct ProcessorInfo
    {
        public short wVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string
            szProcessCore;
        public short wCoreRevision;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string
            szProcessorName;
        public short wProcessorRevision;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string
            szCatalogNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string
            szVendor;
        public int dwInstructionSet;
        public int dwClockSpeed;

        public override string ToString()
        {
            // The clock speed is divided by 1,000,000 using integer division; for example,
            // 1,200,000,000 prints as 1200MHz, and anything below 1,000,000 prints as 0.
            return string.Format("{0} {1} {2} CPU @ {3}MHz", szVendor, szProcessCore, szProcessorName, dwClockSpeed / 1000000);
        }
    }

    /// <summary>
    /// The two IntPtr fields make the struct's size depend on pointer width. ToString prints ten
    /// values and leaves out wReserved.
    /// </summary>
    public struct SystemInfo
    {
        public short wProcessorArchitecture;
        public short wReserved;
        public int dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public int dwActiveProcessorMask;
        public int dwNumberOfProcessors;
        public int dwProcessorType;
        public int dwAllocationGranularity;
        public short wProcessorLevel;
        public short wProcessorRevision;

        public override string ToString()
        {
            return string.Format("{{{0}; {1}; {2}; {3}; {4}; {5}; {6}; {7}; {8}; {9}}}", wProcessorArchitecture, dwPageSize, lpMinimumApplicationAddress, lpMaximumApplicationAddress, dwActiveProcessorMask, dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity, wProcessorLevel, wProcessorRevision);
        }
    }
}
