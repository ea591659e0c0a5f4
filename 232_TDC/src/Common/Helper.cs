/*
 * Static helpers for a collection tool that exports the local security policy with secedit, reads
 * which accounts hold particular user rights, resolves account SIDs over WMI, and picks or
 * prepares directories for its output. A typical path is LaunchSecedit writing an .inf file into a
 * directory from SetupOutputDir. ReadSeceditOutputFile then pulls one right's account list from
 * that file, and SearchUserInUsers tests a name or SID against the list. Many methods catch
 * failures and return null, an empty string, false or a fallback value instead of throwing,
 * logging through the LogManager passed in where one is given.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.IO;
using System.Reflection;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Cryptography;
using System.Diagnostics;


namespace TDC.Common
{

    #region Enums

    /// <summary>
    /// Access-mask high bits; the unchecked casts are needed because values such as 0x80000000
    /// exceed the int range and become negative.
    /// </summary>
    enum GenericRights
    {
        GENERIC_READ = unchecked((int)0x80000000),
        GENERIC_WRITE = unchecked((int)0x40000000),
        GENERIC_EXECUTE = unchecked((int)0x20000000),
        GENERIC_ALL = unchecked((int)0x10000000)
    }

    /// <summary>
    /// Each member is a single bit, so values can be OR-ed together and decoded by PrintUserRights;
    /// ReadSeceditOutputFile maps each member to its secedit privilege key.
    /// </summary>
    enum USER_RIGHTS
    {
        AccessThisComputerFromTheNetwork = 0x00000001,
        AllowLogonLocally = 0x00000002,
        BypassTraverseChecking = 0x00000004,
        ImpersonateAClientAfterAuthentication = 0x00000008,
        LogonAsBatchJob = 0x00000010
    }

    #endregion

    internal class Helper
    {
        /// <summary>
        /// Win32 INI-file reader, used here to pull one key from the [Privilege Rights] section of
        /// the secedit export.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName,
        string lpDefault, string lpReturnedString, int nSize, string lpFileName);

        #region Public Methods
        /// <summary>
        /// Builds a comma-separated list of the flag names set in ur. For ur = AllowLogonLocally |
        /// LogonAsBatchJob (0x12) the loop appends "AllowLogonLocally, LogonAsBatchJob, " and the
        /// trims give "AllowLogonLocally, LogonAsBatchJob"; with no bits set the result is empty.
        /// </summary>
        public static string PrintUserRights(USER_RIGHTS ur)
        {
            StringBuilder strVal = new StringBuilder();

            foreach (USER_RIGHTS userRights in Enum.GetValues(typeof(USER_RIGHTS)))
            {
                // A member is included only when all of its bits are present in ur.
                if (userRights == (userRights & ur))
                {
                    strVal.Append(userRights.ToString());
                    strVal.Append(", ");
                }
            }
            // Trim removes the trailing space first so that TrimEnd can reach the final comma.
            return strVal.ToString().Trim().TrimEnd(',');
        }
        
        /// <summary>
        /// Encrypts the ASCII bytes of s with PKCS#1 v1.5 padding and returns Base64 text, or logs
        /// and returns null when encryption throws, for example when the input is too long for the
        /// key.
        /// </summary>
        public static string Encrypt(RSACryptoServiceProvider rsa, string s, LogManager logger)
        {
            try
            {
                string enc = Convert.ToBase64String(rsa.Encrypt(System.Text.Encoding.ASCII.GetBytes(s), false));
                // Base64 can contain '/', which is not valid in a file name; because v1.5 padding
                // is random, each retry yields a different ciphertext, so the loop re-encrypts
                // until the text can serve as a file name.
                while (enc.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0){
                    enc = Convert.ToBase64String(rsa.Encrypt(System.Text.Encoding.ASCII.GetBytes(s), false));
                }

                return enc;
            }
            catch (Exception ex)
            {
                logger.Error(ex.GetBaseException().ToString());
                return null;
            }
        }

        /// <summary>
        /// Reverses Encrypt; any failure, including malformed Base64 or a non-matching key, yields
        /// null.
        /// </summary>
        public static string Decrypt(RSACryptoServiceProvider rsa, string s)
        {
            try
            {
                byte[] val = rsa.Decrypt(Convert.FromBase64String(s), false);
                return System.Text.Encoding.ASCII.GetString(val);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Only decodes Base64 to ASCII text, with no decryption; surrounding whitespace is trimmed
        /// first, and malformed input gives null.
        /// </summary>
        public static string Decrypt64(string s)
        {
            try
            {
                return System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(s.Trim()));
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        /// <summary>
        /// Reads the machine-level PROCESSOR_ARCHITECTURE variable; only the exact value "AMD64"
        /// counts as 64-bit, and log may be null.
        /// </summary>
        public static bool is64Bit(LogManager log)
        {
            string pa = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);
            if (log != null)
            {
                log.Info("Processor architecture: " + pa);
            }
            return (pa != null && pa.Equals("AMD64"));
        }
        
        /// <summary>
        /// Returns a freshly created outputDir when one can be made, otherwise the current
        /// directory. An existing directory is first deleted recursively, and a failure there is
        /// ignored.
        /// </summary>
        public static string SetupOutputDir(string outputDir)
        {
            string outDir = outputDir;

            if (Directory.Exists(outDir))
            {
                try{
                    Directory.Delete(outDir, true);
                }catch {}
            }
                      
            // Allows up to 10 create attempts, each followed by a 500 ms wait, so this can take
            // about 5 seconds before falling back.
            int i = 10;
            do
            {
                try
                {
                    Directory.CreateDirectory(outDir);
                    System.Threading.Thread.Sleep(500);
                } 
                catch {
                    System.Threading.Thread.Sleep(500);
                }
                if (Directory.Exists(outDir))
                {
                    break;
                }  
            }while(0 < --i);

            if (!Directory.Exists(outDir))
            {
                outDir = Environment.CurrentDirectory;
            }

            return outDir;
        }

        /// <summary>
        /// Returns the raw value of the matching key in the [Privilege Rights] section of a secedit
        /// export, typically a comma-separated list of account names and *SIDs.
        /// </summary>
        public static string ReadSeceditOutputFile(LogManager log, string seceditOutFile, USER_RIGHTS userRights)
        {
            int bufsize = 128;
            string strVal = new string(' ', bufsize);
            string UR = string.Empty;

            switch (userRights)
            {
                case USER_RIGHTS.AccessThisComputerFromTheNetwork:
                    UR = "SeNetworkLogonRight";
                    break;
                case USER_RIGHTS.AllowLogonLocally:
                    UR = "SeInteractiveLogonRight";
                    break;
                case USER_RIGHTS.BypassTraverseChecking:
                    UR = "SeChangeNotifyPrivilege";
                    break;
                case USER_RIGHTS.ImpersonateAClientAfterAuthentication:
                    UR = "SeImpersonatePrivilege";
                    break;
                case USER_RIGHTS.LogonAsBatchJob:
                    UR = "SeBatchLogonRight";
                    break;
            }
            // GetPrivateProfileString returns bufsize - 1 when the value was cut off, so the
            // buffer doubles (128, 256, 512 and so on) until the whole value fits.
            while (bufsize - 1 == GetPrivateProfileString("Privilege Rights", UR, null, strVal, bufsize, seceditOutFile))
            {
                bufsize *= 2;
                strVal = new string(' ', bufsize);
            }
            log.Info(string.Format("Users for {0}: {1}", userRights.ToString(), strVal.Trim().TrimEnd('\0')));
            // The buffer starts space-filled and the value is null-terminated, so both spaces and
            // trailing null characters are stripped.
            return strVal.Trim().TrimEnd('\0');
        }

        /// <summary>
        /// Returns true when any domain controller's name contains this machine's name as a
        /// case-insensitive substring; a machine outside a domain, or any directory error, gives
        /// false.
        /// </summary>
        public static bool IsDomainController()
        {
            try {
                Domain currentDomain = Domain.GetComputerDomain();
                foreach (DomainController dc in currentDomain.DomainControllers)
                {
                    if (0 <= dc.Name.Trim().ToLower().IndexOf(Environment.MachineName.Trim().ToLower()))
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Falls back to the machine name when the computer's domain cannot be read, as on a
        /// workgroup machine.
        /// </summary>
        public static string GetDomainName()
        {
            try
            {
                return Domain.GetComputerDomain().Name;
            }
            catch
            {
                return Environment.MachineName;
            }
        }

        /// <summary>
        /// Runs "secedit /export /cfg" into outputDir\&lt;machine&gt;_Secedit.inf and polls once a
        /// second until it exits. The path is returned even when secedit.exe is missing or fails to
        /// start, so callers must cope with a file that does not exist.
        /// </summary>
        public static string LaunchSecedit(LogManager log, string outputDir)
        {
            string outputFileName = string.Format("{0}\\{1}_Secedit.inf", outputDir, Environment.MachineName.Trim());
            string seceditFileName = "%windir%\\system32\\secedit.exe";
            string arguments = string.Format("/export /cfg \"{0}\"", outputFileName);
            Process process = new Process();
            process.StartInfo.FileName = Environment.ExpandEnvironmentVariables(seceditFileName);
            process.StartInfo.Arguments = arguments;
            process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            if (File.Exists(process.StartInfo.FileName))
            {
                log.Debug(string.Format("Launching {0} {1}...", process.StartInfo.FileName, process.StartInfo.Arguments));
                try
                {
                    process.Start();
                    while (!process.HasExited)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                catch (Exception e)
                {
                    log.Error("  -> Failed! " + e.Message);
                    log.Error("  -> Exception: " + e.GetBaseException().ToString());
                }
            }
            return outputFileName;
        }

        /// <summary>
        /// Case-insensitive substring test of either the name or the SID against a secedit user
        /// list.
        /// </summary>
        public static bool SearchUserInUsers(string users, string userName, string userSID)
        {
            return 0 <= users.ToLower().Trim().IndexOf(userName.ToLower().Trim())
                   || 0 <= users.ToLower().Trim().IndexOf(userSID.ToLower().Trim());
        }

        /// <summary>
        /// Keeps only the part before the first dot, so "alpha.beta.local" becomes "alpha"; a name
        /// with no dot is returned unchanged.
        /// </summary>
        public static string FixDomainName(string domainName)
        {
            string fixDomain = domainName;
            if (0 <= domainName.IndexOf('.'))
            {
                fixDomain = domainName.Remove(domainName.IndexOf('.'));
            }
            return fixDomain;
        }

        /// <summary>
        /// Looks up an account's SID with a WMI query on Win32_Group or Win32_UserAccount, filtered
        /// by domain and name. It returns the first non-null SID, or an empty string when none is
        /// found or the query fails. Connect sits outside the try, so a connection failure throws
        /// to the caller.
        /// </summary>
        public static string GetSID(LogManager log, string domainName, string name, bool isGroup = false)
        {
            log.Info(string.Format("Getting {0} SID...", name));
            
            ManagementScope oManagementScope = new ManagementScope();
            oManagementScope.Options.Impersonation = ImpersonationLevel.Impersonate;
            oManagementScope.Options.EnablePrivileges = true; //sets required privilege
            oManagementScope.Connect();
            SelectQuery oSelectQuery = null;
            
            if (isGroup)
            {
                // Both values go inside single-quoted WQL literals, which is why they are escaped.
                oSelectQuery = new SelectQuery("Win32_Group", string.Format("Domain='{0}' and Name='{1}'", EscapeWql(domainName), EscapeWql(name)), new string[] {"SID"});
            }
            else
            {
                oSelectQuery = new SelectQuery("Win32_UserAccount", string.Format("Domain='{0}' and Name='{1}'", EscapeWql(domainName), EscapeWql(name)), new string[] {"SID"});
            }
            log.Debug(oSelectQuery.QueryString);

            try
            {
                ManagementObjectSearcher oObjectSearcher = new ManagementObjectSearcher(oManagementScope, oSelectQuery);
                foreach (ManagementObject oObjectReturn in oObjectSearcher.Get())
                {
                    if (oObjectReturn["SID"] != null)
                    {
                        log.Info("  -> " + oObjectReturn["SID"].ToString());
                        return oObjectReturn["SID"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("  -> Failed! " + ex.Message);
                log.Error("  -> Exception: " + ex.GetBaseException().ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Escapes text for a WQL string literal. Backslashes are doubled before quotes are
        /// escaped, so the backslash added for a quote is not doubled again: a'b\c becomes a\'b\\c.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Looks for the NT 5.1 or NT 5.2 marker in the lowercased OS version text.
        /// </summary>
        internal static bool IsXP2003()
        {
            return (0 < Environment.OSVersion.VersionString.ToLower().IndexOf("nt 5.1") 
                || 0 < Environment.OSVersion.VersionString.ToLower().IndexOf("nt 5.2"));
        }
      
        /// <summary>
        /// Picks a directory for the zipped output on a drive with at least 8 GB free. It tries, in
        /// order, the executable's own directory, other fixed drives, removable drives, and finally
        /// the system drive. It returns an empty string when none qualifies, and logs and returns
        /// null if drive access throws.
        /// </summary>
        public static string GetZipOutputDirectory()
        {
            string zipOutputDir = string.Empty;
            List<DriveInfo> removableDrives = new List<DriveInfo>();
            try
            {
                string executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
                // The first check rejects the system drive, so an executable stored there falls
                // through to the other drives.
                DriveInfo executingAssemblyDrive = new DriveInfo(executingAssemblyLocation);
                
                // the assembly is stored on a drive that has enough space - pick that.
                if (isDriveOkForTdcOutput(executingAssemblyDrive))
                {
                    return Path.GetDirectoryName(executingAssemblyLocation);
                }
                
                // look for another drive
                foreach (string logicalDriveLetter in Environment.GetLogicalDrives())
                {
                    DriveInfo drive = new DriveInfo(logicalDriveLetter);
                    // The executable's drive was already rejected above, so it is skipped here.
                    if (drive.RootDirectory.Name != executingAssemblyDrive.RootDirectory.Name)
                    {
                        if (drive.DriveType == DriveType.Fixed)
                        {
                            if (isDriveOkForTdcOutput(drive))
                            {
                                return drive.RootDirectory.Name;
                            }
                        }
                        else if (drive.DriveType == DriveType.Removable)
                        {
                            // Removable drives are held back until no other fixed drive qualifies.
                            removableDrives.Add(drive);
                        }
                    }
                }
                
                // look for a removable drive
                foreach (DriveInfo removableDrive in removableDrives)
                {
                    if (isDriveOkForTdcOutput(removableDrive))
                    {
                        return removableDrive.RootDirectory.Name;
                    }
                }
                
                // The system drive is the last resort, tried only after all other fixed and
                // removable drives.
                // Mono on Linux has an empty system directory, and so no system drive.
                if (Environment.SystemDirectory != String.Empty)
                {
                    DriveInfo systemDrive = new DriveInfo(Directory.GetDirectoryRoot(Environment.SystemDirectory));
                    if (isDriveOkForTdcOutput(systemDrive, true))
                    {
                        return systemDrive.RootDirectory.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.m_Logger.Error("Error: " + ex.GetBaseException().ToString());
                return null;
            }

            return zipOutputDir;
        }

        /// <summary>
        /// A drive qualifies when it is ready, fixed or removable, and has at least 8 * 1024^3 =
        /// 8,589,934,592 bytes free. Unless allowSystemDrive is set, it must also not be the system
        /// drive, compared by root name such as "C:\".
        /// </summary>
        static private bool isDriveOkForTdcOutput(DriveInfo drive, bool allowSystemDrive = false)
        {
            bool result = false;
            // 8GB
            int requiredDiskSpace = 8;

            if (drive != null && drive.IsReady)
            {
                bool isAvailable = drive.AvailableFreeSpace >= (requiredDiskSpace * Math.Pow(1024, 3)); // in Bytes
                bool isDriveType = (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable);

                if (allowSystemDrive)                
                {
                    if (isAvailable && isDriveType) {
                        result = true;
                    }
                }
                else
                {
                    // An empty system directory (Mono on Linux) makes no drive the system drive.
                    string sysDrive = (Environment.SystemDirectory != String.Empty) ? Directory.GetDirectoryRoot(Environment.SystemDirectory) : String.Empty;
                    if (drive.RootDirectory.Name != sysDrive && isAvailable && isDriveType)
                    {
                        result = true;
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Starts filename hidden with "/C " prepended to the argument, a form meant for cmd.exe,
        /// and blocks until the process exits.
        /// </summary>
        public static void RunProcess(string filename, string argument)
        {
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.FileName = filename;
            startInfo.Arguments = "/C " + argument;
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();
        }

        /// <summary>
        /// Reads appSettings key s as a number and accepts it only from 1 to 10 inclusive. A
        /// missing key, unparsable text, an out-of-range value or a configuration error all give 5;
        /// "2.5" gives 2.5 and "12" gives 5.
        /// </summary>
        public static double ConfigNum(string s)
        {
            try
            {
                double tmp;
                if (double.TryParse(System.Configuration.ConfigurationManager.AppSettings[s],out tmp) && tmp>= 1 && tmp <= 10)
                {
                    return tmp;
                }

            }
            catch (System.Configuration.ConfigurationErrorsException)
            {
                return 5;
            }

            return 5;
            
        }

        /// <summary>
        /// Deletes the folder if it exists; when the managed delete throws, it retries with cmd's
        /// rmdir and waits for that to finish.
        /// </summary>
        public static void DeleteFolder(string folderPath, bool isRecursive)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, isRecursive);
                }
            }
            catch (System.Exception)
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = "cmd.exe";
                // The fallback removes the tree recursively only when isRecursive is true.
                startInfo.Arguments = "/C rmdir \"" + folderPath + "\"" + (isRecursive ? " /s /q" : "");
                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Loads an XML resource embedded in this assembly by its manifest resource name; an empty
        /// name returns an empty document.
        /// </summary>
        public static System.Xml.XmlDocument GetEmbeddedXmlDoc(string xmlFilename)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            if (xmlFilename != string.Empty)
            {
                Assembly asm = Assembly.GetExecutingAssembly();

                xmlDoc.Load(asm.GetManifestResourceStream(xmlFilename));
            }
            return xmlDoc;
        }
        #endregion Public Methods
    }
}
