/*
 * Extension helpers that clear a file's read-only attribute before copying over it or deleting it,
 * so those operations are not refused on read-only targets.
 */
using System.IO;

namespace Velledex.InPlant.Common.Helpers
{
    public static class FileHelper
    {
        public static void RemoveReadOnly(this string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            var fileAttribut = new FileInfo(filePath);
            var attributes = fileAttribut.Attributes;
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Clears only the ReadOnly bit and keeps the other attributes.
                fileAttribut.Attributes &= ~FileAttributes.ReadOnly;
            }
        }

        public static void Copy(string sourceFileName, string destFileName, bool overwrite = false)
        {
            RemoveReadOnly(destFileName);

            // Paths are compared as exact strings; when they are equal, the copy is skipped,
            // though the read-only flag was already cleared.
            if (sourceFileName != destFileName)
            {
                File.Copy(sourceFileName, destFileName, overwrite);
            }
        }

        public static void Delete(string path)
        {
            RemoveReadOnly(path);
            File.Delete(path);
        }
    }
}
