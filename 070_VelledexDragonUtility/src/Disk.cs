using System.IO;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// The free space of the disk that holds a path.
    /// </summary>
    public static class Disk
    {
        /// <summary>
        /// Throws NotEnoughDiskSpaceException when the disk that holds the path has fewer than
        /// limitKilobytes kilobytes free.
        /// </summary>
        public static void CheckDiskSpace(string path, int limitKilobytes)
        {
            ulong freeBytesAvailable;
            GetDiskFreeSize(out freeBytesAvailable, path);
            if (freeBytesAvailable < (ulong)limitKilobytes * 1024)
            {
                throw new NotEnoughDiskSpaceException(string.Format(
                    "The disk of '{0}' has {1} bytes free, less than the limit of {2} KB", path, freeBytesAvailable, limitKilobytes));
            }
        }

        public static void GetDiskFreeSize(out ulong freeBytesAvailable, string path)
        {
            var root = Path.GetPathRoot(Path.GetFullPath(path));
            freeBytesAvailable = (ulong)new DriveInfo(root).AvailableFreeSpace;
        }
    }
}
