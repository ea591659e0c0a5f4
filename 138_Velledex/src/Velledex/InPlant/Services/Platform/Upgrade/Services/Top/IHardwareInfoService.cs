/*
 * Declares the read-only hardware and platform queries that callers use instead of native code.
 * The PlatformVersion, ProcessorInfo, SystemInfo and MemoryStatus types it returns are declared
 * beside HardwareInfoService in this namespace.
 */
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    public interface IHardwareInfoService
    {
        #region Properties

        string SerialNumber { get; }

        string BootmeName { get; }

        string OemInfo { get; }

        string PlatformManufacturer { get; }

        PlatformVersion PlatformVersion { get; }

        string ProjectName { get; }

        System.Guid
            Uuid { get; }

        ProcessorInfo ProcessorInfo { get; }

        SystemInfo SystemInfo { get; }

        MemoryStatus MemoryStatus { get; }

        /// <summary>
        /// Both disk sizes are 64-bit byte counts, so volumes larger than 2 GB do not overflow.
        /// </summary>
        long HardDriveTotalBytes { get; }

        long HardDriveFreeBytes { get; }
        
        string PlatformName { get; }

        string PlatformFriendlyName { get; }

        string PlatformOsBuild { get; }
        #endregion
    }
}
