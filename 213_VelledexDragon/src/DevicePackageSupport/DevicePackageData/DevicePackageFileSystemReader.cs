/*
 * Rebuilds a DevicePackage object from a ".ddpkg" zip kept in a repository folder. Get checks its
 * arguments and empties "<repo>\extract\<name>". It then runs the entry-path check and extracts
 * the zip there, using "<repo>\temp\<name>" as the zip library's temp folder. From the extracted
 * files it reads the XML manifest, the certificate's file name and folder, and the files under
 * "DdFiles". GetFileItems requires a fixed folder shape under "DdFiles" and throws
 * InvalidOperationException for any other shape. The manifest reader is public and is also called
 * on its own to read installed metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Ionic.Zip;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    public class DevicePackageFileSystemReader : IDevicePackageRepositoryReader
    {
        /// <summary>
        /// Accepts exactly two shapes: "DdFiles\A\&lt;files&gt;" or "DdFiles\A\B\C\&lt;files&gt;".
        /// Each named folder must be the only entry in its parent, and the last folder must hold at
        /// least one file and no subfolders. For example, "DdFiles\HART\Vendor\Dev\x.dll" yields
        /// one item named "x.dll" whose path is the "Dev" folder.
        /// </summary>
        private static DevicePackageFileItems GetFileItems(string extractionFolder)
        {
            string ddFilesFolder = Path.Combine(extractionFolder, "DdFiles");
            if (!Directory.Exists(ddFilesFolder))
            {
                throw new InvalidOperationException("The folder structure is invalid");
            }

            string[] level2Files = Directory.GetFiles(ddFilesFolder);
            string[] level2Directories = Directory.GetDirectories(ddFilesFolder);

            // DdFiles itself must hold no files and exactly one folder.
            if (level2Files.Length != 0 || level2Directories.Length != 1)
            {
                throw new InvalidOperationException("The folder structure is invalid");
            }

            string[] level3Files = Directory.GetFiles(level2Directories[0]);
            string[] level3Directories = Directory.GetDirectories(level2Directories[0]);

            // Because && binds tighter than ||, this rejects a third-level folder that is empty,
            // that mixes files with folders, or that has more than one subfolder. What passes is
            // either files only or a single folder.
            if (level3Files.Length == 0 && level3Directories.Length == 0 || 
                level3Files.Length != 0 && level3Directories.Length != 0 ||
                level3Directories.Length > 1)
            {
                throw new InvalidOperationException("The folder structure is invalid");
            }

            var fileItems = new List<DevicePackageFileItem>();
            if (level3Files.Length != 0)
            {
                foreach (var filePath in level3Files)
                {
                    // Each item keeps the file name and its folder inside the extract folder, not
                    // a path relative to the package.
                    fileItems.Add(new DevicePackageFileItem(Path.GetFileName(filePath), Path.GetDirectoryName(filePath)));
                }
            }
            else
            {
                string[] level4Files = Directory.GetFiles(level3Directories[0]);
                string[] level4Directories = Directory.GetDirectories(level3Directories[0]);

                // On the deeper branch, the middle folder must again hold exactly one folder and
                // no files.
                if (level4Files.Length != 0 || level4Directories.Length != 1)
                {
                    throw new InvalidOperationException("The folder structure is invalid");
                }

                string[] level5Files = Directory.GetFiles(level4Directories[0]);
                string[] level5Directories = Directory.GetDirectories(level4Directories[0]);

                if (level5Files.Length == 0 || level5Directories.Length != 0)
                {
                    throw new InvalidOperationException("The folder structure is invalid");
                }

                foreach (var filePath in level5Files)
                {
                    fileItems.Add(new DevicePackageFileItem(Path.GetFileName(filePath), Path.GetDirectoryName(filePath)));
                }
            }

            return new DevicePackageFileItems(fileItems);
        }

        /// <summary>
        /// Rejects entry names that start with a slash, contain ':', or have a segment made only of
        /// dots and spaces that contains "..". It scans all entries before extraction, so a
        /// rejected package leaves the freshly created extract folder empty.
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
        /// Name and path must be non-empty and the repository must exist, or an ArgumentException
        /// is thrown. Each call empties the same extract folder before extracting into it.
        /// </summary>
        public DevicePackage Get(string packageName, string ddPackageFileRepositoryPath)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentException("The package name cannot be empty", "packageName");
            }
            if (string.IsNullOrEmpty(ddPackageFileRepositoryPath))
            {
                throw new ArgumentException("The package file repository path cannot be empty", "ddPackageFileRepositoryPath");
            }
            if (!Directory.Exists(ddPackageFileRepositoryPath))
            {
                throw new ArgumentException("The package file repository path does not exist", "ddPackageFileRepositoryPath");
            }

            // Use the temp folder to extract the file system read stream to prior to reading it
            string temporaryFolder = string.Format(@"{0}\{1}\{2}", ddPackageFileRepositoryPath, "temp", packageName);
            // This folder is handed to the zip library as its temp folder.
            if (!Directory.Exists(temporaryFolder))
            {
                Directory.CreateDirectory(temporaryFolder);
            }

            // Extract from the file system read stream to this folder
            var extractFolder = string.Format(@"{0}\{1}\{2}", ddPackageFileRepositoryPath, "extract", packageName);
            // Deleting and recreating the folder gives an empty folder on each call, so leftovers
            // cannot upset GetFileItems' count checks. A second call for the same package removes
            // the first call's files.
            if (Directory.Exists(extractFolder))
            {
                Directory.Delete(extractFolder, true);
            }
            Directory.CreateDirectory(extractFolder);

            // The package file name is the path of the zip file read stream to extract
            string packageFileName = string.Format("{0}\\{1}.{2}", ddPackageFileRepositoryPath, packageName, "ddpkg");

            // For example, repository "C:\repo" and name "Alpha" open "C:\repo\Alpha.ddpkg".
            ZipFile zip = new ZipFile(packageFileName);
            zip.TempFileFolder = temporaryFolder;
            using (zip)
            {
                EnsureEntriesStayInFolder(zip);
                zip.ExtractAll(extractFolder, ExtractExistingFileAction.OverwriteSilently);
            } 

            // Remove the temporary folder which is now empty
            if (Directory.Exists(temporaryFolder))
            {
                // Directory.Delete without the recursive flag throws an IOException if anything is
                // left in the folder.
                Directory.Delete(temporaryFolder);
            }

            // We have the file system read stream extracted in the extract folder.  We now just get the objects to construct the Device Package
            var manifest = GetDevicePackageManifestFromFile(packageName, extractFolder);
            // ChangeExtension replaces an existing extension, so "Alpha" gives
            // "Alpha.ddpkgCertificate" and "Alpha.v2" also gives "Alpha.ddpkgCertificate".
            var packageCertificateFilename = Path.ChangeExtension(packageName, "ddpkgCertificate");
            var packageCertificate = new DevicePackageCertificate(packageCertificateFilename, extractFolder);
            // The structure check runs after extraction, so an invalid package leaves its
            // extracted files in the extract folder when the exception propagates.
            var fileItems = GetFileItems(extractFolder);

            return new DevicePackage(manifest, packageCertificate, fileItems);
        }

        public DevicePackageManifest GetDevicePackageManifestFromFile(string packageName, string manifestDirectory)
        {
            DevicePackageManifest manifest;
            // Reads "<dir>\<name>.ddpkgManifest". FileMode.Open throws if the file is missing, and
            // Deserialize throws if the XML does not match DevicePackageManifest.
            var devicePackageManifestPath = string.Format("{0}\\{1}.{2}", manifestDirectory, packageName, "ddpkgManifest");
            using (var xr = new FileStream(devicePackageManifestPath, FileMode.Open))
            {
                var xs = new XmlSerializer(typeof(DevicePackageManifest));
                manifest = (DevicePackageManifest)xs.Deserialize(xr);
            }
            return manifest;
        }

        /// <summary>
        /// Same lookup as the extractor: top-level "*.ddpkg" files, returned as names without the
        /// extension.
        /// </summary>
        public IEnumerable<string> GetPackageNamesFromFilePath(string ddPackageFilePath)
        {
            var packageNames = new List<string>();
            var filePaths = Directory.GetFiles(ddPackageFilePath, string.Format("*.{0}", "ddpkg"));
            foreach (var filePath in filePaths)
            {
                packageNames.Add(Path.GetFileNameWithoutExtension(filePath));
            }
            return packageNames;
        }


    }

}
