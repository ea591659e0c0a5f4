/*
 * Stores incoming install packages as files in one configured folder and hands out per-package
 * extraction folders in a second configured folder. Callers reserve a package file at its full
 * length and then write chunks into it at offsets. The ITemporaryFileRepository side later asks
 * for that file's path and for a folder to unpack it into. Both folder paths are read from
 * settings once, in the constructor, which fails if either folder is missing. Each package file
 * name is the package ID plus a fixed extension, and IDs with a directory part are rejected.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public class TemporaryRepository : ITemporaryRepository, ITemporaryFileRepository
    {
        #region Constructors

        public TemporaryRepository(ISettings settings)
        {
            _log = LogManager.Logger;
            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }

            // Paths are later joined by plain concatenation, so these values need a trailing
            // directory separator: for example, a folder "In\" and the ID "abc" give
            // "In\abc.cmspkg".
            _packedRepositoryPath = settings.ReadValue<string>("003952BD-9FD4-0777-B962-183242C8598B", "IncomingFolder").ExpandEnvironmentVariables();
            _unpackedRepositoryPath = settings.ReadValue<string>("003952BD-9FD4-0777-B962-183242C8598B", "TempFolder").ExpandEnvironmentVariables();

            // The folders are checked only here; if one is removed later, the file calls below
            // throw their own IO exceptions.
            if (!Directory.Exists(_packedRepositoryPath))
            {
                _log.Error("The packed directory path does not exist: {0}", _packedRepositoryPath);
                throw new ArgumentException(string.Format("The packed directory path does not exist: {0}", _packedRepositoryPath), "settings");
            }

            if (!Directory.Exists(_unpackedRepositoryPath))
            {
                _log.Error("The unpacked directory path does not exist: {0}", _unpackedRepositoryPath);
                throw new ArgumentException(string.Format("The unpacked directory path does not exist: {0}", _unpackedRepositoryPath), "settings");
            }
        }

        #endregion

        #region Methods

        public void Clear()
        {
            _log.Trace("Clearing the temporary repository");

            // Only files with the package extension are removed, so other files and any subfolders
            // stay. Extraction folders are emptied by the explicit ITemporaryFileRepository.Clear.
            string[] packageFilePaths = Directory.GetFiles(_packedRepositoryPath, "*" + TempFileExtension);
            foreach (string packageFilePath in packageFilePaths)
            {
                _log.Trace("Deleting file {0}", packageFilePath);
                File.Delete(packageFilePath);
            }

            _log.Trace("The temporary repository has been cleared");
        }

        public void Reserve(string installPackageId, int length)
        {
            _log.Trace("Reserving a room for an install package. ID: {0}", installPackageId);
            _log.Trace("Room size: {0}", length);

            // Zero is rejected as well, so every reserved file is at least one byte long.
            if (length <= 0)
            {
                _log.Error("The room size is negative");
                throw new ArgumentOutOfRangeException("length", "The length must be greater than zero");
            }

            // FileMode.Create truncates an existing file with the same ID, so reserving again
            // discards any chunks written before.
            using (var fileStream = File.Open(GetAbsoluteArchivePath(installPackageId), FileMode.Create))
            {
                _log.Trace("The underlying file: {0}", fileStream.Name);
                // The size is fixed here, and Write checks its ranges against it: a 100-byte
                // reservation accepts 10 bytes at offset 90.
                fileStream.SetLength(length);
            }

            _log.Trace("The room has been reserved");
        }

        public void Write(string installPackageId, int offset, byte[] data)
        {
            _log.Trace("Writing data to an install package. ID: {0}", installPackageId);
            _log.Trace("Offset: {0}", offset);

            string filePath = GetAbsoluteArchivePath(installPackageId);
            // The file must come from an earlier Reserve, because Write never creates or grows it.
            if (!File.Exists(filePath))
            {
                _log.Error("The underlying file does not exist: {0}", filePath);
                throw new ArgumentException(string.Format("The underlying file does not exist: {0}", filePath), "installPackageId");
            }

            if (offset < 0)
            {
                _log.Error("The offset is negative");
                throw new ArgumentOutOfRangeException("offset", "The offset must be positive");
            }
            if (data == null)
            {
                _log.Error("The data is null");
                throw new ArgumentNullException("data");
            }

            var fileInfo = new FileInfo(filePath);
            
            // With a 100-byte file, offset 96 and 4 bytes end exactly at the end and pass, while 5
            // bytes are rejected.
            if (offset + data.Length > fileInfo.Length)
            {
                _log.Error("The offset plus the data length {0} is greater than the underlying file size {1}", data.Length, fileInfo.Length);
                throw new ArgumentException("The sum of offset and data length must be less or equal to the reserved install package length");
            }

            // OpenWrite does not truncate, so bytes outside the written range, including other
            // chunks, keep their values.
            using (Stream fileStream = fileInfo.OpenWrite())
            {
                fileStream.Position = offset;
                fileStream.Write(data, 0, data.Length);
            }

            _log.Trace("The data has been written");
        }

        /// <summary>
        /// Reached only through ITemporaryFileRepository. It deletes every subfolder of the
        /// extraction folder recursively but leaves files lying directly in that folder.
        /// </summary>
        void ITemporaryFileRepository.Clear()
        {
            _log.Trace("Clearing the temporary file repository");

            string[] packageDirectoryPaths = Directory.GetDirectories(_unpackedRepositoryPath);
            foreach (string packageDirectoryPath in packageDirectoryPaths)
            {
                _log.Trace("Deleting folder {0}", packageDirectoryPath);
                Directory.Delete(packageDirectoryPath, true);
            }

            _log.Trace("The temporary file repository has been cleared");
        }

        string ITemporaryFileRepository.GetArchivePath(string installPackageId)
        {
            _log.Trace("Retrieving the archive path for an install package. ID: {0}", installPackageId);

            string archiveFilePath = GetAbsoluteArchivePath(installPackageId);
            // Only an existing file yields a path. A reserved file counts even if not all of its
            // chunks have been written.
            if (!File.Exists(archiveFilePath))
            {
                _log.Error("The archive file does not exist: {0}", archiveFilePath);
                throw new ArgumentException(string.Format("The archive file does not exist: {0}", archiveFilePath),
                    "installPackageId");
            }

            _log.Trace("The archive path has been retrieved: {0}", archiveFilePath);
            return archiveFilePath;
        }

        string ITemporaryFileRepository.GetExtractionPath(string installPackageId)
        {
            _log.Trace("Retrieving the extraction path for an install package. ID: {0}", installPackageId);

            string extractionFolderPath = GetAbsoluteExtractionPath(installPackageId);
            // The folder is created on demand, so repeated calls for one ID return the same path
            // without failing.
            if (!Directory.Exists(extractionFolderPath))
            {
                _log.Trace("The extraction directory does not exist. Creating...");
                Directory.CreateDirectory(extractionFolderPath);
            }

            _log.Trace("The extraction path has been retrieved: {0}", extractionFolderPath);
            return extractionFolderPath;
        }

        #endregion

        #region Private

        /// <summary>
        /// Shared by path building and by Clear's search pattern; changing it leaves files created
        /// earlier outside Clear's reach.
        /// </summary>
        private const string TempFileExtension = ".cmspkg";
        private readonly ILog _log;
        private readonly string _packedRepositoryPath;
        private readonly string _unpackedRepositoryPath;

        private string GetAbsoluteArchivePath(string installPackageId)
        {
            ValidateInstallPackageId(installPackageId);
            // No separator is inserted, which relies on the configured folder path ending with
            // one.
            return _packedRepositoryPath + installPackageId + TempFileExtension;
        }

        private string GetAbsoluteExtractionPath(string installPackageId)
        {
            ValidateInstallPackageId(installPackageId);
            // Returns the folder path only; whether it exists is handled by GetExtractionPath.
            return _unpackedRepositoryPath + installPackageId;
        }

        /// <summary>
        /// Null returns without error. Any other ID must be a bare file name.
        /// </summary>
        private void ValidateInstallPackageId(string installPackageId)
        {
            if (installPackageId == null)
            {
                return;
            }

            // "sub\x" or "..\x" fail because GetFileName returns just "x". The names "." and ".."
            // are rejected separately, since they would point at the folder itself or at its
            // parent.
            if (Path.GetFileName(installPackageId) != installPackageId || installPackageId == "." || installPackageId == "..")
            {
                _log.Error("The install package ID is not a valid file name: {0}", installPackageId);
                throw new ArgumentException(string.Format("The install package ID is not a valid file name: {0}", installPackageId), "installPackageId");
            }
        }

        #endregion
    }
}
