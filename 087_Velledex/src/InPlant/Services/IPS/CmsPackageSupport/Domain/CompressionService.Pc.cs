using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    /// <summary>
    /// Zip archive handling of the package formats (.cmspkg and the inner .cipkg), over DotNetZip.
    /// </summary>
    public static class CompressionService
    {
        /// <summary>
        /// Builds the archive fileName in temporaryDirectoryName, then moves it into directoryName
        /// and returns its full path. contentLocations[i] goes into the archive folder
        /// contentLocationSubDirectories[i] (the root when that is missing or empty), and each
        /// stream goes to the root under the file name at the same index.
        /// </summary>
        public static string Compress(string directoryName, string temporaryDirectoryName, string fileName,
            string[] contentLocations, string[] contentLocationSubDirectories, Stream[] streams, string[] streamFileNames)
        {
            temporaryDirectoryName.DirectoryCreateIfMissing();
            directoryName.DirectoryCreateIfMissing();
            var temporaryFileName = Path.Combine(temporaryDirectoryName, fileName);
            using (var zipFile = new ZipFile())
            {
                for (var index = 0; index < contentLocations.Length; index++)
                {
                    var subDirectory = index < contentLocationSubDirectories.Length ? contentLocationSubDirectories[index] : null;
                    zipFile.AddFile(contentLocations[index], subDirectory ?? string.Empty);
                }

                for (var index = 0; index < streams.Length; index++)
                {
                    zipFile.AddEntry(streamFileNames[index], streams[index]);
                }

                zipFile.Save(temporaryFileName);
            }

            var packageFileName = Path.Combine(directoryName, fileName);
            if (Path.GetFullPath(packageFileName) != Path.GetFullPath(temporaryFileName))
            {
                File.Copy(temporaryFileName, packageFileName, true);
                File.Delete(temporaryFileName);
            }

            return packageFileName;
        }

        /// <summary>
        /// Extracts the whole archive, or only the entry named fileName, into directoryName and
        /// returns the archive names of the extracted files.
        /// </summary>
        public static List<string> Extract(string zipFileName, string directoryName, string fileName = null)
        {
            using (var zipFile = ZipFile.Read(zipFileName))
            {
                return ExtractEntries(zipFile, directoryName, fileName);
            }
        }

        /// <summary>
        /// Finds the first inner archive with the extension innerExtension and extracts from it the
        /// entry named fileName into directoryName.
        /// </summary>
        public static List<string> ExtractFromInnerZip(string zipFileName, string directoryName, string innerExtension, string fileName)
        {
            using (var zipFile = ZipFile.Read(zipFileName))
            using (var innerZipFile = ReadInnerZip(zipFile, innerExtension))
            {
                return ExtractEntries(innerZipFile, directoryName, fileName);
            }
        }

        /// <summary>
        /// The uncompressed size of the first file named fileName, in any folder of the archive.
        /// </summary>
        public static long GetFileSizeFromZip(string zipFileName, string fileName)
        {
            using (var zipFile = ZipFile.Read(zipFileName))
            {
                return FindEntry(zipFile, fileName).UncompressedSize;
            }
        }

        public static long GetFileSizeFromInnerZip(string zipFileName, string innerExtension, string fileName)
        {
            using (var zipFile = ZipFile.Read(zipFileName))
            using (var innerZipFile = ReadInnerZip(zipFile, innerExtension))
            {
                return FindEntry(innerZipFile, fileName).UncompressedSize;
            }
        }

        private static List<string> ExtractEntries(ZipFile zipFile, string directoryName, string fileName)
        {
            var extracted = new List<string>();
            foreach (var entry in zipFile.Entries.Where(e => !e.IsDirectory && (fileName == null || e.FileName == fileName)))
            {
                entry.Extract(directoryName, ExtractExistingFileAction.OverwriteSilently);
                extracted.Add(entry.FileName);
            }

            return extracted;
        }

        private static ZipFile ReadInnerZip(ZipFile zipFile, string innerExtension)
        {
            var innerStream = new MemoryStream();
            zipFile.Entries.First(e => Path.GetExtension(e.FileName) == innerExtension).Extract(innerStream);
            innerStream.Position = 0;
            return ZipFile.Read(innerStream);
        }

        private static ZipEntry FindEntry(ZipFile zipFile, string fileName)
        {
            return zipFile.Entries.First(e => !e.IsDirectory && Path.GetFileName(e.FileName) == fileName);
        }
    }
}
