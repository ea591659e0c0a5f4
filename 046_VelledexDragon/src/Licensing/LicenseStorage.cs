/*
 * Keeps licenses as files in one folder, one key per file, and rebuilds License objects from them
 * on every read. Written files are named from serial number plus application id with a .dat
 * extension. Lookups and removals find files by a wildcard on that suffix. Each read parses the
 * file through ExtractLicenseFromFile, which accepts only a 30-character text and passes it to
 * LicenseKey.GetKeyData. Nothing is cached, so files changed by other means show up on the next
 * call.
 */
namespace Velledex.Dragon.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Dordanor.License.Business;
    using Velledex.Dragon.Licensing.Interface;
    using Velledex.Dragon.Utility.Log;

    /// <summary>
    /// This class manages the licenses for the application, retrieving from 
    /// and storing to the file system
    /// </summary>
    public class LicenseStorage : ILicenseStorage
    {
        private const string LicenseDoesNotExistMessage = "License {0} being deleted does not exist";
        private const string LicenseAlreadyExistMessage = "License {0} already exist";
        private const string LicenseFileExtension = ".dat";
        private const string TokenSeparator = "_";

        private readonly string _licenseStorageFolder;
        private readonly ILog _log;

        /// <summary>
        /// Initializes a new instance of the LicenseStorage class that uses the 
        /// specified path to the license storage folder in the file system 
        /// where license storage is kept
        /// </summary>
        /// <param name="pathToFileSystemLicenseStorage">A path in the file system
        /// where license storage is kept</param>
        public LicenseStorage(string pathToFileSystemLicenseStorage)
        {
            _log = LogManager.Logger;

            // Only the space character is trimmed, so a path made only of tabs passes this check.
            if (string.IsNullOrEmpty(pathToFileSystemLicenseStorage != null ? pathToFileSystemLicenseStorage.Trim(' ') : null))
            {
                throw new ArgumentNullException("pathToFileSystemLicenseStorage");
            }

            // A missing folder is created here. A creation failure is logged and rethrown as
            // InvalidOperationException with the original as inner exception, so construction
            // completes only once the folder exists.
            if (!Directory.Exists(pathToFileSystemLicenseStorage))
            {
                try
                {
                    Directory.CreateDirectory(pathToFileSystemLicenseStorage);
                }
                catch (Exception e)
                {
                    _log.Error("Error at ceation of the license storage folder {0}", pathToFileSystemLicenseStorage);
                    throw new InvalidOperationException(
                        string.Format("Error at ceation of the license storage folder {0}",
                        pathToFileSystemLicenseStorage),e);
                }
            }

            _licenseStorageFolder = pathToFileSystemLicenseStorage;
        }

        /// <summary>
        /// Gets the path to the license storage folder in the file system
        /// </summary>
        public string LicenseStorageFolder
        {
            get
            {
                return _licenseStorageFolder;
            }
        }

        /// <summary>
        /// Adds a license to the license storage in the file system
        /// </summary>
        /// <param name="license">The license to be added to the file system</param>
        public void AddLicense(License license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            try
            {
                // All files of this AppId are deleted first, whatever serial number they were
                // stored under, so adding replaces them. A null or empty AppId makes RemoveLicense
                // throw ArgumentNullException, which surfaces here as IOException.
                RemoveLicense(license.AppId);
            }
            catch (Exception e)
            {
                _log.Error("Error in trying to delete existing license: {0}", e);
                throw new IOException(e.Message,e);
            }

            try
            {
                // File.Create overwrites a same-named file. The file holds only the license Id
                // text as UTF-8, the key that ExtractLicenseFromFile later reads back.
                using (var fs = File.Create(GetLicenseFilePath(license)))
                {
                    var info = new UTF8Encoding(true).GetBytes(license.Id);
                    fs.Write(info, 0, info.Length);

                }
            }
            catch (IOException e)
            {
                // Only IOException is logged and rewrapped here. Other failures, such as denied
                // access, pass out unchanged.
                _log.Error("Error at addition of the license in storage: {0}", e);
                throw new IOException(e.Message,e);
            }
        }

        public void RemoveLicense(string appId)
        {
            if (string.IsNullOrEmpty(appId))
            {
                throw new ArgumentNullException("appId");
            }

            try
            {
                // Each matching file is deleted separately. A failed delete is logged and skipped,
                // so the method can return with files left behind. Only a failure to list the
                // folder ends in IOException.
                foreach (var file in GetLicenseFilenamesWithAppId(appId))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception e)
                    {
                        _log.Error("Error in trying to delete existing license {0}: {1}", file, e);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("Error in trying to delete existing license: {0}", e);
                throw new IOException(e.Message,e);
            }

        }

        private IEnumerable<string> GetLicenseFilenamesWithAppId(string appId)
        {
            // Matches any name ending in appId plus .dat. For example, appId ABC1 finds both
            // SN7ABC1.dat and XABC1.dat.
            var matchingFiles = Directory.GetFiles(LicenseStorageFolder, string.Format("*{0}{1}", appId, LicenseFileExtension));
            return matchingFiles;
        }

        private string GetLicenseFilenameWithPlatformAndAppId(string platformId, string appId)
        {

            var filename = string.Empty;
            try
            {
                    // Platform id and app id are joined with no separator, as in
                    // GetLicenseFilePath. With several matches, the first one listed wins.
                    var fileMatches = Directory.GetFiles(LicenseStorageFolder, string.Format ("*{0}{1}{2}", platformId, appId, LicenseFileExtension));
                    if (fileMatches.Any()) {
                        filename = fileMatches [0];
                    }
            }
            catch (Exception)
            {
                // A listing failure yields the empty string, which GetLicense treats as not found.
                _log.Warn(string.Format("exception caught with platformId {0} and appId {1}", platformId, appId));
            }
            return filename;
        }

        /// <summary>
        /// Get the licenses in this license storage
        /// </summary>
        /// <returns>an enumeration of licenses in this license storage</returns>
        public IEnumerable<License> GetLicenses()
        {
            return ReadLicenses();
        }

        /// <summary>
        /// Adds a license file to the license storage
        /// </summary>
        /// <param name="licenseFilename">the license file to be copied into the storage folder</param>
        public void AddLicenseFile(string licenseFilename)
        {
            if (licenseFilename == null) {
                _log.Error(string.Format("AddLicenseFile parameter licenseFilename is null"));
                throw new ArgumentNullException("licenseFilename");
            }
            if(!File.Exists(licenseFilename)) {
                _log.Error (string.Format ("source licenseFilename does not exists- {0}", licenseFilename));
                throw new InvalidOperationException(string.Format("source licenseFilename does not exists- {0}", licenseFilename));
            }
            // The copy keeps the source file name. GetLicense finds the file only if that name
            // ends in platform id, app id and .dat. Content is not checked here, and ReadLicenses
            // skips the file later if it fails to parse.
            var destFilename = Path.Combine(LicenseStorageFolder, Path.GetFileName(licenseFilename));
            if (File.Exists(destFilename)) {
                File.Delete (destFilename);
            }
            File.Copy(licenseFilename,destFilename);
        }

        /// <summary>
        /// Returns null when no file matches. Parse errors from ExtractLicenseFromFile are not
        /// caught and reach the caller as InvalidOperationException.
        /// </summary>
        public License GetLicense(string platformId, string appId) {
            var ret = (License)null;
            var fileName = GetLicenseFilenameWithPlatformAndAppId(platformId, appId);
            if (!String.IsNullOrEmpty(fileName)) {
                ret = ExtractLicenseFromFile (fileName);
            }
            return ret;
        }

        private List<License> ReadLicenses()
        {
            var licList = new List<License>();
            var filesInCache = Directory.GetFiles(_licenseStorageFolder, "*" + LicenseFileExtension);
            foreach (var licFileName in filesInCache)
            {
                // A file that fails to read or parse is logged and left out, so one bad file does
                // not hide the others.
                try
                {
                    licList.Add(ExtractLicenseFromFile(licFileName));
                }
                catch (Exception)
                {
                    _log.Warn (string.Format("LicenseStorage.ReadLicenses() exception caught on license file {0}", licFileName));
                }
            }

            return licList;
        }

        private string GetLicenseFilePath(License license)
        {
            // Example: serial number SN7 and AppId ABC1 give SN7ABC1.dat in the storage folder.
            return Path.Combine(LicenseStorageFolder, license.SerialNumber + license.AppId + LicenseFileExtension);
        }

        private static License ExtractLicenseFromFile(string licenseFileName)
        {
            License license;
            try
            {
                using (TextReader reader = new StreamReader(licenseFileName))
                {
                    var keyFromLicFile = reader.ReadToEnd();
                    // The whole content counts, including any trailing newline, so a 30-character
                    // key followed by a line break has length 31 and is rejected.
                    if (!KeyIsValid(keyFromLicFile))
                    {
                        throw new System.Exception(String.Format("WARNING: license key format is invalid in license file- {0}", licenseFileName));
                    }
                    var result = LicenseKey.GetKeyData(keyFromLicFile);

                    // Leading zeros are trimmed from the parsed AppId, so 0042 becomes 42. Id
                    // keeps the raw key text.
                    license = new License
                    {
                        Id = keyFromLicFile,
                        AppId = result.AppId.TrimStart(new[] { '0' }),
                        SerialNumber = result.SerialNumber,
                        StartDate = result.StartDate,
                        DurationDays = result.DurationDays
                    };
                }
            }
            catch (Exception e)
            {
                // Every failure, including a wrong length or an unreadable file, surfaces as
                // InvalidOperationException with the cause as its inner exception.
                throw new InvalidOperationException("Error at reading of the license", e);
            }

            return license;
        }

        private static bool KeyIsValid(string key)
        {
            // Only the length is checked here. The content itself is left to
            // LicenseKey.GetKeyData.
            return key.Length == 30;
        }
    }
}
