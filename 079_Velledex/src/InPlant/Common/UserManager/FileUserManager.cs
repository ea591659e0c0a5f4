/*
 * Keeps one credential per Windows account as an XML file in a given directory, named by domain,
 * the "#%" separator and user name, with the ".crdtl" extension. SaveCredential encrypts the
 * password through SecureStringCrypthograpy and writes the file. GetCredential rebuilds the same
 * name, reads the file and decrypts the password. GetAllCredentials feeds each file name in the
 * directory back into GetCredential.
 */
using Velledex.InPlant.Common.Crypthograpy.SystemSecurity;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.UserManager.Models;
using System.Collections.Generic;
using System.IO;

namespace Velledex.InPlant.Common.UserManager
{
    public class FileUserManager : IUserManager
    {
        private const string CredentialExt = ".crdtl";
        private const string SeperatorExt = "#%";

        private string _directory;

        public FileUserManager(string directory)
        {
            // The separator is appended once here so that every path below can be built by plain
            // string concatenation.
            _directory = directory + Path.DirectorySeparatorChar;
        }

        public DordanorCredential GetCredential(string windowsUserName = null)
        {
            // With no name given, or a bare user name, the lookup key is built the same way the save
            // path is, with the current domain; a "domain#%user" key is used as it is.
            if (windowsUserName == null)
                windowsUserName = System.Environment.UserDomainName + SeperatorExt + GetCurrentWindowsUsername();
            else if (!windowsUserName.Contains(SeperatorExt))
                windowsUserName = System.Environment.UserDomainName + SeperatorExt + windowsUserName;

            // With domain "CORP" and user "svc1", this checks for "<directory>CORP#%svc1.crdtl".
            if (File.Exists(_directory + windowsUserName + CredentialExt))
            {
                // Key holds the stored account user name, not the Windows name, and Value holds
                // the encrypted password.
                var o = XmlToolkit.CmsConvertXmlToObject<FileEntry>(_directory + windowsUserName + CredentialExt);
                return new DordanorCredential
                {
                    Username = o.Key,
                    Password = SecureStringCrypthograpy.DecryptString(o.Value)
                };
            }

            // Callers get null rather than an exception when no file exists for the account.
            return null;
        }

        public List<DordanorCredential> GetAllCredentials()
        {
            var credentials = new List<DordanorCredential>();
            var files = Directory.GetFiles(this._directory);

            foreach (var file in files)
            {
                // Any file whose name plus ".crdtl" does not exist, such as a file with another
                // extension, adds a null entry to the list.
                credentials.Add(GetCredential(Path.GetFileNameWithoutExtension(file)));
            }

            return credentials;
        }

        public string GetCurrentWindowsUsername()
        {
            return System.Environment.UserName;
        }

        public void SaveCredential(DordanorCredential dordanorCredential, string windowsUserName = null)
        {
            if (windowsUserName == null)
                windowsUserName = GetCurrentWindowsUsername();

            var entry = new FileEntry
            {
                Key = dordanorCredential.Username,
                Value = SecureStringCrypthograpy.EncryptString(dordanorCredential.Password)
            };

            // The domain part is always the current one, so a record saved here is found by
            // GetCredential under that same domain.
            XmlToolkit.ConvertObjectToXmlAndSaveToFile(entry, _directory + System.Environment.UserDomainName + SeperatorExt + windowsUserName + CredentialExt);
        }
    }
}
