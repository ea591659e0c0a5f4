/*
 * Wraps File.Copy and File.Delete so the target's read-only flag is cleared first, since those
 * calls fail on read-only files.
 */
using System.IO;

namespace Velledex.Dragon.DevicePackageSupport.Common
{
    public static class FileHelper
    {
        /// <summary>
        /// A missing path is ignored, and only the ReadOnly bit is cleared, leaving other
        /// attributes unchanged.
        /// </summary>
        public static void RemoveReadOnly(this string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            var fileInfo = new FileInfo(filePath);
            var attributes = fileInfo.Attributes;
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                fileInfo.Attributes = attributes & ~FileAttributes.ReadOnly;
            }
        }

        public static void Copy(string sourceFileName, string destFileName, bool overwrite = false)
        {
            // Clearing the destination's flag lets an overwrite succeed; a destination that
            // doesn't exist is left alone.
            destFileName.RemoveReadOnly();
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public static void Delete(string path)
        {
            path.RemoveReadOnly();
            File.Delete(path);
        }
    }
}
