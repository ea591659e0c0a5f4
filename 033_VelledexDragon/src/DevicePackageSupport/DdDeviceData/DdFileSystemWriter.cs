/*
 * Copies DD files into the folder tree under Ddrootpath and deletes them from it. Update finds the
 * target folder from the item's kind: a device folder from protocol, manufacturer id and device
 * type, or the protocol's dictionary folder. It creates that folder when needed and copies each
 * file named in DdFiles from the source folder through FileHelper. Delete resolves the same folder
 * with DdItemConversion.GetFullPath, removes the listed files (a device can exclude some by name)
 * and then removes the folder if nothing is left in it.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceCommon;
using Constants = Velledex.Dragon.DevicePackageSupport.DdDeviceCommon.Constants;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceData
{
    public class DdFileSystemWriter : IDdFileSystemWriter
    {
        #region 

        private readonly ILogger _logger;

        #endregion

        #region 

        public string Ddrootpath { get; private set; }

        #endregion

        #region 

        public DdFileSystemWriter(string ddrootpath, ILogger logger)
        {
            _logger = logger;
            Ddrootpath = ddrootpath;
        }

        #endregion

        #region 

        /// <summary>
        /// The second argument is used as a folder: each file name in DdFiles is joined to it to
        /// form the source path.
        /// </summary>
        public void Update(DdItem ddItem, string sourceFilePath)
        {
            if (ddItem == null)
            {
                throw new ArgumentNullException("ddItem");
            }
            if (sourceFilePath == null)
            {
                throw new ArgumentNullException("sourceFilePath");
            }

            // Devices are checked first, then dictionaries; any other DdItem subtype reaches the
            // ArgumentException below.
            if (ddItem is DdDevice)
            {
                var ddDevice = ddItem as DdDevice;
                string targetDirectory =
                    Constants.DeviceDirectoryPath(
                        Ddrootpath, ddDevice.Protocol, ddDevice.ManufacturerId, ddDevice.DeviceType);
                // CreateDirectory also creates any missing parent folders, so a fresh root can
                // receive its first device.
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                Update(ddItem as DdDevice, targetDirectory, sourceFilePath);
                return;
            }

            if (ddItem is DdDictionary)
            {
                var ddDictionary = ddItem as DdDictionary;
                string targetDirectory =
                    Constants.ProtocolDictionaryDirectoryPath(Ddrootpath, ddDictionary.Protocol);
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                Update(ddItem as DdDictionary, targetDirectory, sourceFilePath);
                return;
            }

            throw new ArgumentException("unsupported DdItem type");
        }

        private void Update(DdDevice ddDevice, string itemTargetDirectory, string itemSourceDirectory)
        {
            CopyDdFiles(ddDevice.DdFiles, itemTargetDirectory, itemSourceDirectory);
        }

        private void Update(DdDictionary ddDictionary, string itemTargetDirectory, string itemSourceDirectory)
        {
            CopyDdFiles(ddDictionary.DdFiles, itemTargetDirectory, itemSourceDirectory);
        }

        private void CopyDdFiles(DdFiles ddFiles, string itemTargetDirectory, string itemSourceDirectory)
        {
            foreach (
                DdFile ddFile in ddFiles)
            {
                // Target folder "T" and source "S" with file "0305.ffo" copy "S\0305.ffo" to
                // "T\0305.ffo" (with the platform separator). Every file in the set is copied on
                // each call.
                string targetFile = String.Format(
                    "{0}{1}{2}", itemTargetDirectory, Path.DirectorySeparatorChar, ddFile.Filename);
                string sourceFile = String.Format(
                    "{0}{1}{2}", itemSourceDirectory, Path.DirectorySeparatorChar, ddFile.Filename);

                FileHelper.Copy(sourceFile, targetFile, true);
            }
        }

        public void Delete(DdItem ddItem)
        {
            // A null item throws ArgumentNullException here, before any file is touched.
            string itemDirectory = DdItemConversion.GetFullPath(ddItem, Ddrootpath);

            if (ddItem is DdDevice)
            {
                Delete(ddItem as DdDevice, itemDirectory);
            }
            else if (ddItem is DdDictionary)
            {
                Delete(ddItem as DdDictionary, itemDirectory);
            }
            else
            {
                throw new ArgumentException("unsupported DdItem type");
            }

            // The folder is removed only when it holds no files and no subfolders; files not
            // listed in DdFiles keep it in place.
            if (Directory.GetFileSystemEntries(itemDirectory).GetLength(0) == 0)
            {
                Directory.Delete(itemDirectory);
            }
        }

        /// <summary>
        /// Exclusions apply only to devices; a dictionary still has every listed file deleted.
        /// </summary>
        public void Delete(DdItem ddItem, List<string> excludedFiles)
        {
            string itemDirectory = DdItemConversion.GetFullPath(ddItem, Ddrootpath);

            if (ddItem is DdDevice)
            {
                Delete(ddItem as DdDevice, itemDirectory, excludedFiles);
            }
            else if (ddItem is DdDictionary)
            {
                Delete(ddItem as DdDictionary, itemDirectory);
            }
            else
            {
                throw new ArgumentException("unsupported DdItem type");
            }

            if (Directory.GetFileSystemEntries(itemDirectory).GetLength(0) == 0)
            {
                Directory.Delete(itemDirectory);
            }
        }

        private void Delete(DdDevice ddDevice, string itemDirectory, List<string> excludedFiles = null)
        {
            DeleteDdFiles(ddDevice.DdFiles, itemDirectory, excludedFiles);
        }

        private void Delete(DdDictionary ddDictionary, string itemDirectory)
        {
            DeleteDdFiles(ddDictionary.DdFiles, itemDirectory);
        }

        private void DeleteDdFiles(DdFiles ddFiles, string itemDirectory, List<string> excludedFiles=null)
        {
            foreach (DdFile ddFile in ddFiles)
            {
                // A null list deletes every file. Otherwise a file is kept only on an exact string
                // match of its name, with case counting.
                if (excludedFiles == null || (!excludedFiles.Contains(ddFile.Filename)))
                {
                    string filePath =
                    String.Format(
                        "{0}{1}{2}", itemDirectory, Path.DirectorySeparatorChar, ddFile.Filename);
                    FileHelper.Delete(filePath);
                }
            }
        }

        #endregion
    }
}
