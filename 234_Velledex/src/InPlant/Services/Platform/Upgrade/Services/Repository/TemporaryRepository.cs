/*
 * Manages two configured working folders for install packages: an incoming folder that holds
 * packed archives, one file per package ID with the .cmspkg extension, and a temp folder that
 * holds one extraction subfolder per package ID. An archive is built by first reserving a file of
 * its full length with Reserve and then filling it chunk by chunk with Write at any offsets, so
 * chunks may arrive in any order. The file-repository view then hands out the archive path and an
 * extraction folder for the same ID. Every path derived from an ID goes through
 * EnsureInsideRepository, and each Clear touches only its own folder.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using ILog = Velledex.Dragon.Utility.Log.ILog;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
	public class TemporaryRepository : ITemporaryRepository, ITemporaryFileRepository
	{
		#region Constants

		/// <summary>
		/// Names reserved archives and also serves as the pattern Clear deletes, so files with any
		/// other extension survive a clear.
		/// </summary>
		private const string TempFileExtension = ".cmspkg";

		#endregion

		#region Fields

		private readonly ILog _log;
		private readonly string _packedRepositoryPath;
		private readonly string _unpackedRepositoryPath;

		#endregion

		#region Construction

		public TemporaryRepository(ISettings settings)
		{
			_log = LogManager.Logger;

			if (settings == null)
			{
				_log.Error("The settings is null");
				throw new ArgumentNullException("settings");
			}

			// Both folders are read from the same settings section. IDs are later appended to
			// these strings with no separator added, so a file lands inside the folder only when
			// the configured value ends with one.
			_packedRepositoryPath = settings.ReadValue<string>("8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", "IncomingFolder").ExpandEnvironmentVariables();
			_unpackedRepositoryPath = settings.ReadValue<string>("8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", "TempFolder").ExpandEnvironmentVariables();

			// Both folders must already exist. The constructor fails rather than creating them,
			// unlike extraction subfolders, which are created on demand.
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

		#region ITemporaryRepository implementation

		public void Clear()
		{
			_log.Trace("Clearing the temporary repository");
			// Only files directly in the incoming folder that match the extension are removed,
			// because subfolders are not searched.
			string[] files = Directory.GetFiles(_packedRepositoryPath, "*" + TempFileExtension);
			
			foreach (string file in files)
			{
				_log.Trace("Deleting file {0}", file);
				File.Delete(file);
			}

			_log.Trace("The temporary repository has been cleared");
		}

		public void Reserve(string installPackageId, int length)
		{
			_log.Trace("Reserving a room for an install package. ID: {0}", installPackageId);
			_log.Trace("Room size: {0}", length);

			// Zero is rejected too, so every reserved archive has at least one byte for Write to
			// target.
			if (length <= 0)
			{
				_log.Error("The room size is negative");
				throw new ArgumentOutOfRangeException("length", "The length must be greater than zero");
			}

			// FileMode.Create truncates an existing archive with the same ID, so reserving again
			// discards chunks already written.
			using (FileStream fileStream = File.Open(GetAbsoluteArchivePath(installPackageId), FileMode.Create))
			{
				_log.Trace("The underlying file: {0}", fileStream.Name);
				// SetLength fixes the final size up front. Write checks against this length, so
				// chunks can never grow the file.
				fileStream.SetLength(length);
			}

			_log.Trace("The room has been reserved");
		}

		public void Write(string installPackageId, int offset, byte[] data)
		{
			_log.Trace("Writing data to an install package. ID: {0}", installPackageId);
			_log.Trace("Offset: {0}", offset);
			string archivePath = GetAbsoluteArchivePath(installPackageId);

			// Write depends on Reserve having run first for this ID.
			if (!File.Exists(archivePath))
			{
				_log.Error("The underlying file does not exist: {0}", archivePath);
				throw new ArgumentException(string.Format("The underlying file does not exist: {0}", archivePath), "installPackageId");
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

			var fileInfo = new FileInfo(archivePath);

			// Example: after Reserve(id, 1000), writing 200 bytes at offset 800 ends exactly at
			// 1000 and passes, while offset 900 gives 1100 and throws.
			if (offset + data.Length > fileInfo.Length)
			{
				_log.Error("The offset plus the data length {0} is greater than the underlying file size {1}", data.Length, fileInfo.Length);
				throw new ArgumentException("The sum of offset and data length must be less or equal to the reserved install package length");
			}

			// OpenWrite does not truncate, so bytes outside the written range keep their earlier
			// contents.
			using (FileStream fileStream = fileInfo.OpenWrite())
			{
				fileStream.Position = offset;
				fileStream.Write(data, 0, data.Length);
			}

			_log.Trace("The data has been written");
		}

		#endregion

		#region ITemporaryFileRepository implementation

		void ITemporaryFileRepository.Clear()
		{
			_log.Trace("Clearing the temporary file repository");
			// Every subfolder is deleted recursively, while loose files at the top of the temp
			// folder are left in place.
			string[] folders = Directory.GetDirectories(_unpackedRepositoryPath);
			
			foreach (string folder in folders)
			{
				_log.Trace("Deleting folder {0}", folder);
				Directory.Delete(folder, true);
			}

			_log.Trace("The temporary file repository has been cleared");
		}

		string ITemporaryFileRepository.GetArchivePath(string installPackageId)
		{
			_log.Trace("Retrieving the archive path for an install package. ID: {0}", installPackageId);
			string archivePath = GetAbsoluteArchivePath(installPackageId);

			// Unlike the extraction path, a missing archive is an error here rather than something
			// to create.
			if (!File.Exists(archivePath))
			{
				_log.Error("The archive file does not exist: {0}", archivePath);
				throw new ArgumentException(string.Format("The archive file does not exist: {0}", archivePath), "installPackageId");
			}

			_log.Trace("The archive path has been retrieved: {0}", archivePath);
			return archivePath;
		}

		string ITemporaryFileRepository.GetExtractionPath(string installPackageId)
		{
			_log.Trace("Retrieving the extraction path for an install package. ID: {0}", installPackageId);
			string extractionPath = GetAbsoluteExtractionPath(installPackageId);

			// The folder is created on first request, so callers can extract into the returned
			// path straight away.
			if (!Directory.Exists(extractionPath))
			{
				_log.Trace("The extraction directory does not exist. Creating...");
				Directory.CreateDirectory(extractionPath);
			}

			_log.Trace("The extraction path has been retrieved: {0}", extractionPath);
			return extractionPath;
		}

		#endregion

		#region Auxiliary methods

		private string GetAbsoluteArchivePath(string installPackageId)
		{
			return EnsureInsideRepository(_packedRepositoryPath, _packedRepositoryPath + installPackageId + TempFileExtension);
		}

		private string GetAbsoluteExtractionPath(string installPackageId)
		{
			return EnsureInsideRepository(_unpackedRepositoryPath, _unpackedRepositoryPath + installPackageId);
		}

		/// <summary>
		/// Normalizes both paths and accepts the candidate only if it starts with the repository
		/// path, compared case-insensitively, and the rest holds no directory separator, so the
		/// target sits directly in the repository folder. Example: with C:\Incoming\ and ID ..\x
		/// the full path becomes C:\x.cmspkg and is rejected, and ID a\b is rejected for the
		/// separator left over. The unnormalized path is returned.
		/// </summary>
		private string EnsureInsideRepository(string repositoryPath, string path)
		{
			string fullRepositoryPath = Path.GetFullPath(repositoryPath);
			string fullPath = Path.GetFullPath(path);

			if (!fullPath.StartsWith(fullRepositoryPath, StringComparison.OrdinalIgnoreCase) ||
				fullPath.Substring(fullRepositoryPath.Length).IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0)
			{
				_log.Error("The install package path is outside the repository: {0}", path);
				throw new ArgumentException(string.Format("The install package path is outside the repository: {0}", path), "installPackageId");
			}

			return path;
		}

		#endregion
	}
}
