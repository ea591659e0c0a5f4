using System;
using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Ionic.Zip;
using System.Linq;
using Velledex.Dragon.Utility;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Provides a install package unpacking service implementation.
    /// </summary>
    public class UnpackingService : IUnpackingService
    {
        #region Private Fields

        private readonly ITemporaryFileRepository _temporaryFileRepository;

        /// <summary>
        /// Stays 0 when the one-argument constructor is used, and that limit is what the disk check
        /// then receives.
        /// </summary>
        private readonly int _diskSpaceLimit;

        /// <summary>
        /// The archive path of each install package this service has unpacked, and so deleted.
        /// </summary>
        private readonly Dictionary<string, string> _unpackedArchivePaths = new Dictionary<string, string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnpackingService"/> class.
        /// </summary>
        /// <param name="temporaryFileRepository">The file repository.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The temporary file repository is null.
        /// </exception>
        public UnpackingService(ITemporaryFileRepository temporaryFileRepository)
        {
            if (temporaryFileRepository == null)
            {
                throw new ArgumentNullException("temporaryFileRepository");
            }

            _temporaryFileRepository = temporaryFileRepository;

            // Every construction clears the temporary repository, which discards archives and
            // extractions left by other instances.
            _temporaryFileRepository.Clear();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnpackingService"/> class.
        /// </summary>
        /// <param name="temporaryFileRepository">The file repository.</param>
        /// <param name="diskSpaceLimit">The maximum allowed disk space.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The temporary file repository is null.
        /// </exception>
        public UnpackingService(ITemporaryFileRepository temporaryFileRepository, int diskSpaceLimit) 
            : this(temporaryFileRepository)
        {
            _diskSpaceLimit = diskSpaceLimit;
        }

        #endregion

        #region IUnpackingService Members

        /// <summary>
        /// Unpacks an install package into a specified location.
        /// </summary>
        /// <param name="installPackageId">The ID of an install package to unpack.</param>
        /// <exception cref="System.ArgumentException">
        /// The install package ID is empty.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The path to the archive file does not exist.
        /// </exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">
        /// No archive path found for the specified install package.
        /// </exception>
        /// <exception cref="System.IO.DiskFullException">The disk is full.</exception>
        /// <exception cref="System.InvalidOperationException">
        /// Failed to unpack the specified install package.
        /// </exception>
        public void Unpack(string installPackageId)
        {
            if (string.IsNullOrEmpty(installPackageId))
            {
                throw new ArgumentException("The install package ID is empty", "installPackageId");
            }

            // An install package this service has unpacked is not unpacked again while the archive
            // that the unpack deleted is still gone: each content's install finds its contents in
            // the extraction folder.
            string unpackedArchivePath;
            if (_unpackedArchivePaths.TryGetValue(installPackageId, out unpackedArchivePath) &&
                !System.IO.File.Exists(unpackedArchivePath))
            {
                return;
            }

            string archivePath = _temporaryFileRepository.GetArchivePath(installPackageId);

            if (string.IsNullOrEmpty(archivePath))
            {
                throw new KeyNotFoundException(
                    string.Format(
                        "No archive path found for install package: {0}", installPackageId));
            }

            if (!System.IO.File.Exists(archivePath))
            {
                throw new System.IO.FileNotFoundException(
                    string.Format(
                        "The path to the archive file does not exist: {0}", archivePath));
            }

            string unpackFolder = _temporaryFileRepository.GetExtractionPath(installPackageId);

            // Disk space is checked only on Windows CE and before any extraction starts.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                Disk.CheckDiskSpace(unpackFolder, _diskSpaceLimit);
            }

            try
            {
                // Every failure while reading or extracting, including a rejected entry path,
                // becomes an InvalidOperationException; entries written before the failure stay on
                // disk.
                using (ZipFile archive = ZipFile.Read(archivePath))
                {
                    foreach (ZipEntry zipEntry in archive)
                    {
                        ExtractEntry(zipEntry, unpackFolder);
                    }
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(
                    string.Format("Failed to unpack a file: {0}", archivePath),
                                  e);
            }

            // The archive is deleted only after every entry has been extracted, so a failed unpack
            // leaves it in place for a retry.
            try
            {
                System.IO.File.Delete(archivePath);
                _unpackedArchivePaths[installPackageId] = archivePath;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "Failed to delete source install package file: {0}", archivePath),
                                  e);
            }
        }

        /// <summary>
        /// Unpacks a manifest only from an install package into a specified location.
        /// </summary>
        /// <param name="installPackageId">The ID of an install package where the 
        /// manifest unpacks from.</param>
        /// <exception cref="System.ArgumentException">
        /// The install package ID is empty.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The path to the archive file does not exist.
        /// </exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">
        /// No archive path found for the specified install package.
        /// </exception>
        /// <exception cref="System.IO.DiskFullException">The disk is full.</exception>
        /// <exception cref="System.InvalidOperationException">
        /// Failed to unpack the specified install package, including when no manifest was found 
        /// in the specified archive.
        /// </exception>
        public void UnpackManifest(string installPackageId)
        {
            if (string.IsNullOrEmpty(installPackageId))
            {
                throw new ArgumentException("The install package ID is empty", "installPackageId");
            }

            string archivePath = _temporaryFileRepository.GetArchivePath(installPackageId);

            if (string.IsNullOrEmpty(archivePath))
            {
                throw new KeyNotFoundException(
                    string.Format(
                        "No archive path found for install package: {0}", installPackageId));
            }

            if (!System.IO.File.Exists(archivePath))
            {
                throw new System.IO.FileNotFoundException(
                    string.Format(
                        "The path to the archive file does not exist: {0}", archivePath));
            }

            string unpackFolder = _temporaryFileRepository.GetExtractionPath(installPackageId);

            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                Disk.CheckDiskSpace(unpackFolder, _diskSpaceLimit);
            }

            try
            {
                using (ZipFile archive = ZipFile.Read(archivePath))
                {
                    // SingleOrDefault throws when two entries end in manifest.xml, and the catch
                    // below reports that as an unpack failure; the suffix match also accepts
                    // entries inside subfolders.
                    ZipEntry manifestEntry =
                        archive.Entries.SingleOrDefault(
                            e =>
                            e.FileName.EndsWith(
                                "manifest.xml",
                                StringComparison.OrdinalIgnoreCase));

                    if (manifestEntry == null)
                    {
                        // This ArgumentException is raised inside the try block, so the caller
                        // receives it wrapped in an InvalidOperationException.
                        throw new ArgumentException(
                            string.Format(
                                "The specified archive is not a valid install package (the manifest is not found): {0}", 
                                archivePath),
                            "installPackageId");
                    }

                    ExtractEntry(manifestEntry, unpackFolder);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(
                    string.Format("Failed to unpack a file: {0}", archivePath),
                                  e);
            }
        }

        #endregion

        #region Private Methods

        private static void ExtractEntry(ZipEntry zipEntry, string unpackFolder)
        {
            // An empty folder resolves to the current directory; the trailing separator stops a
            // sibling such as "out2" from passing a prefix check meant for "out".
            string baseFolder = System.IO.Path.GetFullPath(
                string.IsNullOrEmpty(unpackFolder) ? "." : unpackFolder);

            if (!baseFolder.EndsWith(
                    System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFolder += System.IO.Path.DirectorySeparatorChar;
            }

            string targetPath = System.IO.Path.GetFullPath(
                System.IO.Path.Combine(baseFolder, zipEntry.FileName));

            // Rejects entries whose resolved path leaves the base folder, for example "../x" or
            // absolute names.
            if (!targetPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException(
                    string.Format(
                        "The archive entry points outside the extraction folder: {0}",
                        zipEntry.FileName));
            }

            // Existing files are overwritten, so unpacking the same package twice replaces the
            // earlier files.
            zipEntry.Extract(unpackFolder, ExtractExistingFileAction.OverwriteSilently);
        }

        #endregion
    }
}
