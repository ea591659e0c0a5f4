using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Checks the free space of the disk that holds a path.
    /// </summary>
    public static class Disk
    {
        [DllImport("coredll.dll", EntryPoint = "GetDiskFreeSpaceEx", SetLastError = true)]
        private static extern bool GetDiskFreeSpaceExWinCE(string directoryName, out ulong freeBytesAvailable, out ulong totalBytes, out ulong totalFreeBytes);

        /// <summary>
        /// Gets the bytes free for the caller on the disk that holds the path.
        /// </summary>
        public static long GetFreeSpace(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("The path cannot be empty", "path");
            }

            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                ulong freeBytesAvailable, totalBytes, totalFreeBytes;
                if (!GetDiskFreeSpaceExWinCE(path, out freeBytesAvailable, out totalBytes, out totalFreeBytes))
                {
                    throw new IOException(string.Format("Failed to get the free space of {0}: error {1}", path, Marshal.GetLastWin32Error()));
                }
                return (long)freeBytesAvailable;
            }

            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
        }

        /// <summary>
        /// Throws when the disk that holds the path has fewer free bytes than the limit.
        /// </summary>
        /// <exception cref="NotEnoughDiskSpaceException">Less than limit bytes are free.</exception>
        public static void CheckDiskSpace(string path, long limit)
        {
            long freeSpace = GetFreeSpace(path);
            if (freeSpace < limit)
            {
                throw new NotEnoughDiskSpaceException(string.Format(
                    "Not enough disk space for {0}: {1} bytes free, {2} bytes required", path, freeSpace, limit));
            }
        }
    }
}
