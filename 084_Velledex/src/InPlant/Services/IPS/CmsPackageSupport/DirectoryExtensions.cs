namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Common directory extension methods.
    /// </summary>
    public static class DirectoryExtensions
    {
        /// <summary>
        /// Directories the copy.
        /// </summary>
        /// <param name="sourceDirectoryName">Name of the source directory.</param>
        /// <param name="destDirectoryName">Name of the dest directory.</param>
        /// <param name="isIncludingSubDir">if set to <c>true</c> [is including sub dir].</param>
        /// <exception cref="System.IO.DirectoryNotFoundException">Source directory does not exist or could not be found: + sourceDirectoryName</exception>
        public static void DirectoryCopy(this string sourceDirectoryName, string destDirectoryName, bool isIncludingSubDir)
        {
            // Recursive copy of files and, optionally, subdirectories; existing destination files
            // are overwritten and extra destination files are kept.
            var dir = new DirectoryInfo(sourceDirectoryName);
            // Listing subdirectories here, before the existence check, means a missing source
            // throws from GetDirectories rather than the DirectoryNotFoundException below.
            DirectoryInfo[] dirs = dir.GetDirectories();
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirectoryName);
            }

            if (!Directory.Exists(destDirectoryName))
            {
                Directory.CreateDirectory(destDirectoryName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                // Files keep their names; only the target directory changes.
                String tempPath = Path.Combine(destDirectoryName, file.Name);
                file.CopyTo(tempPath, true);
            }

            if (isIncludingSubDir)
            {
                // Each subdirectory is copied with the same flag, so the whole tree below the
                // source is copied, not just one level.
                foreach (DirectoryInfo subdir in dirs)
                {
                   var tempPath = Path.Combine(destDirectoryName, subdir.Name);
                    subdir.FullName.DirectoryCopy(tempPath, isIncludingSubDir);
                }
            }
        }

        /// <summary>
        /// Checks and creates the directory
        /// </summary>
        /// <param name="directoryName">Name of the folder.</param>
        public static void DirectoryCreateIfMissing(this string directoryName)
        {
            // A null name is a no-op rather than an exception.
            if (directoryName == null)
            {
                return;
            }

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        /// <summary>
        /// Safely removes the directory..
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        public static void DirectorySafeDelete(this string directoryName)
        {
            // Any failure, including locked files or denied access, is swallowed, so callers
            // cannot tell whether the directory is gone.
            try
            {
                if (directoryName == null)
                {
                    return;
                }

                if (Directory.Exists(directoryName))
                {
                    Directory.Delete(directoryName, true);
                }
            }
            catch
            {
                // Ignore directory deletion failures.
            }
        }

        /// <summary>
        /// Deletes a directory if it exists and holds no files directly.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        public static void DirectoryDeleteIfEmpty(this string directoryName)
        {
            if (directoryName == null)
            {
                return;
            }

            // Only files directly in the directory are counted; subdirectories and their files are
            // not, and the recursive delete removes them too.
            if (Directory.Exists(directoryName) && !Directory.GetFiles(directoryName).Any())
            {
                Directory.Delete(directoryName, true);
            }
        }
    }
}
