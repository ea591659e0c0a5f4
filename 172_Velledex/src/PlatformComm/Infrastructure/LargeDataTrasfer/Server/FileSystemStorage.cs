/*
 * Serves the files in one flat folder as data items, each identified by its file name. The
 * constructor checks the path and creates the folder if it is missing. GetDataItems lists bare
 * file names. GetDataDescriptor and GetData resolve an ID through GetFullName, then read the
 * file's size or a byte range. GetFullName accepts a bare name, or a path whose directory equals
 * the storage folder apart from case and trailing separators, and throws ArgumentException when no
 * such file exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server
{
    public class FileSystemStorage : IServerStorage
    {
        /// <summary>
        /// Kept exactly as passed in; IsInStorageFolder compares ID directories against this text
        /// after trimming separators.
        /// </summary>
        private readonly string _path;
        private readonly ILog _log;
        public FileSystemStorage(string path)
        {
            _log = LogManager.Logger;
            if (string.IsNullOrEmpty(path))
            {
                _log.Error("The path cannot be empty");
                throw new ArgumentException("The path cannot be empty", "path");
            }

            if (!Directory.Exists(path))
            {
                _log.Warn("The path does not exist: {0}. Creating a folder...", path);
                Directory.CreateDirectory(path);
            }

            _path = path;
        }
        public void Dispose()
        {
        }
        public string[] GetDataItems()
        {
            List<string> fileNames = new List<string>();
            // Only top-level files are listed, which matches GetFullName resolving names directly
            // inside the folder.
            string[] files = Directory.GetFiles(_path);
            foreach (var filePath in files)
            {
                fileNames.Add(Path.GetFileName(filePath));
            }
            return fileNames.ToArray();
        }
        public DataDescriptor GetDataDescriptor(string dataItemId)
        {
            FileInfo requestedFile = FindRequestedFile(dataItemId);
            DataDescriptor descr = new DataDescriptor();
            descr.Id = dataItemId;
            descr.Name = requestedFile.Name;
            descr.Size = requestedFile.Length;
            return descr;
        }
        public byte[] GetData(DataRequestParameters parameters)
        {
            byte[] result = new byte[parameters.Size];
            using (FileStream fs = new FileStream(GetFullName(parameters.DataId), FileMode.Open, FileAccess.Read))
            {
                // With a 100-byte file, Offset 80 and Size 20 pass, while Offset 90 and Size 20
                // need 110 bytes and are rejected.
                if (fs.Length < parameters.Offset + parameters.Size)
                {
                    _log.Error("Requested data offset{0}/size{1} do not correspond with file size", parameters.Offset, parameters.Size);
                    throw new ArgumentException(string.Format("Requested data offset{0}/size{1} do not correspond with file size", parameters.Offset, parameters.Size));
                }

                fs.Seek(parameters.Offset, SeekOrigin.Begin);
                fs.Read(result, 0, result.Length);
                fs.Close();
            }
            return result;
        }
        private FileInfo FindRequestedFile(string dataItemId)
        {
            return new FileInfo(GetFullName(dataItemId));
        }
        private string GetFullName(string dataItemId)
        {
            string result = null;
            if (!string.IsNullOrEmpty(dataItemId))
            {
                // Strips any directory part, so "sub\a.bin" becomes "a.bin"; IsInStorageFolder
                // then decides whether that directory part is acceptable.
                string fileName = Path.GetFileName(dataItemId);
                // An empty name, as for an ID ending in a separator, and the names "." and ".."
                // are rejected.
                if (fileName.Length != 0 && fileName != "." && fileName != ".." && IsInStorageFolder(dataItemId, fileName))
                {
                    result = Path.Combine(_path, fileName);
                }
            }
            // A null result covers every rejected ID, so malformed and missing IDs fail with the
            // same error.
            if (result == null || !File.Exists(result))
            {
                _log.Error("The file with the specified ID is not found: {0}", dataItemId);
                throw new ArgumentException(string.Format("The file with the specified ID is not found: {0}", dataItemId));
            }
            return result;
        }
        private bool IsInStorageFolder(string dataItemId, string fileName)
        {
            if (dataItemId == fileName)
            {
                return true;
            }
            string directory = Path.GetDirectoryName(dataItemId);
            // GetDirectoryName returns null for a root path, which is never treated as the storage
            // folder.
            if (directory == null)
            {
                return false;
            }
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // With _path "C:\Data\", the ID "c:\data\a.bin" matches, but "C:\Data\sub\a.bin" has
            // directory "C:\Data\sub" and is rejected.
            return string.Equals(directory.TrimEnd(separators), _path.TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
        }
    }
}
