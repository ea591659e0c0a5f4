/*
 * Unpacks ".ddpkg" zip packages from a package folder into one folder per package under an
 * extractions folder. ExtractAll gets the package names from GetPackageNamesFromFilePath and
 * passes each one to Extract. Extract opens "<packagePath>\<name>.ddpkg" and writes a header to an
 * extraction log. It then checks every entry's path with EnsureEntriesStayInFolder and, only after
 * that, extracts all entries over any files already there. Each package's folder is named after
 * the package and also holds that package's log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    public class DevicePackageExtractor : IDevicePackageExtractor
    {
        public string Extract(string ddPackageName, string ddPackageFilePath, string ddPackageExtractionsFilePath)
        {
            // The target folder is "<extractions>\<name>". It must exist before the log writer
            // below is opened, because the log file is created inside it.
            string ddPackageExtractiondirectoryPath = string.Format("{0}\\{1}", ddPackageExtractionsFilePath, ddPackageName);
            if (!Directory.Exists(ddPackageExtractiondirectoryPath))
            {
                Directory.CreateDirectory(ddPackageExtractiondirectoryPath);
            }

            // For example, name "Alpha" with package path "C:\pk" opens "C:\pk\Alpha.ddpkg".
            ZipFile zip = new ZipFile(string.Format(@"{0}\{1}.ddpkg", ddPackageFilePath, ddPackageName));
            //---------Add Extraction Logging-----------
            zip.StatusMessageTextWriter = new StreamWriter(string.Format(@"{0}\{1}\{2}.extraction.log.txt", ddPackageExtractionsFilePath, ddPackageName, ddPackageName));
            zip.StatusMessageTextWriter.WriteLine(string.Format("Extraction log for DevicePackage- '{0}.ddpkg'", ddPackageName));
            zip.StatusMessageTextWriter.WriteLine(string.Format("from location- {0}", ddPackageFilePath));
            zip.StatusMessageTextWriter.WriteLine(string.Format("Extraction time (UTC)- {0}", DateTime.UtcNow));
            zip.StatusMessageTextWriter.WriteLine("");
            zip.StatusMessageTextWriter.WriteLine(@"Zip file information --");
            zip.StatusMessageTextWriter.Write(zip.Info);
            zip.StatusMessageTextWriter.WriteLine(@"");
            zip.StatusMessageTextWriter.WriteLine(@"");
            zip.StatusMessageTextWriter.WriteLine(@"Extraction activity follows --");

            try
            {
                using (zip)
                {
                    // Every entry is checked before anything is written. One bad entry name throws
                    // an IOException, and no files are extracted by this call.
                    EnsureEntriesStayInFolder(zip);
                    zip.ExtractAll(ddPackageExtractiondirectoryPath, ExtractExistingFileAction.OverwriteSilently);
                }

                zip.StatusMessageTextWriter.WriteLine(@"");
                zip.StatusMessageTextWriter.WriteLine(@"Extraction complete- time(UTC)- {0}.", DateTime.UtcNow);
                zip.StatusMessageTextWriter.Flush();
            }
            finally
            {
                // Runs even when the check or the extraction throws, so the log file handle is
                // released.
                zip.StatusMessageTextWriter.Close();
            }
            return ddPackageExtractiondirectoryPath;
        }

        /// <summary>
        /// Throws an IOException for an entry name that begins with '/' or '\', or contains ':'. It
        /// also throws when any segment, split on either slash, contains ".." and is made only of
        /// dots and spaces. For example, "a/../b" and "a/ .../b" fail, while "a..b/c" passes. A
        /// null FileName is treated as empty and passes.
        /// </summary>
        private static void EnsureEntriesStayInFolder(ZipFile zip)
        {
            foreach (ZipEntry entry in zip)
            {
                string name = entry.FileName ?? string.Empty;
                if (name.StartsWith("/") || name.StartsWith("\\") || name.IndexOf(':') >= 0)
                {
                    throw new IOException(string.Format("The package entry '{0}' has an invalid path", name));
                }
                foreach (string segment in name.Split('/', '\\'))
                {
                    if (segment.IndexOf("..") >= 0 && segment.Trim(' ', '.').Length == 0)
                    {
                        throw new IOException(string.Format("The package entry '{0}' has an invalid path", name));
                    }
                }
            }
        }

        /// <summary>
        /// Returns how many packages were extracted. An exception from any Extract call stops the
        /// loop and propagates, so later packages are not attempted.
        /// </summary>
        public int ExtractAll(string ddPackageFilePath, string ddPackageExtractionsFilePath)
        {
            int extractCount = 0;
            // Find all dd package files in the ddPackageFilePath directory.
            var packageNames = GetPackageNamesFromFilePath(ddPackageFilePath);

            // Step through each package name to extract it
            foreach (string ddPackageName in packageNames)
            {
                Extract(ddPackageName, ddPackageFilePath, ddPackageExtractionsFilePath);
                extractCount++;
            }
            return extractCount;
        }

        /// <summary>
        /// Matches "*.ddpkg" files directly in the folder, not in subfolders, and returns the names
        /// without the extension in the order Directory.GetFiles gives them. For example,
        /// "C:\pk\Alpha.ddpkg" gives "Alpha".
        /// </summary>
        public IEnumerable<string> GetPackageNamesFromFilePath(string ddPackageFilePath)
        {
            IList<string> packageNames = new List<string>();
            var filePaths = Directory.GetFiles(ddPackageFilePath, string.Format("*.{0}", "ddpkg"));
            foreach (var filePath in filePaths)
            {
                packageNames.Add(Path.GetFileNameWithoutExtension(filePath));
            }
            return packageNames;
        }
    }
}
