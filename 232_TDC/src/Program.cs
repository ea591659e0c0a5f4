using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using TDC.Common;

namespace TDC
{
    /// <summary>
    /// Entry class for the collector. It holds the single-instance mutex, the output and working
    /// folders, and the open TDC registry key that the version and EULA checks read and write.
    /// </summary>
    class Program
    {
        #region Fields
        private static readonly string m_Title = "TREX Data Collector";
        public static readonly string m_Guid = "{910DF752-BDD2-47A5-9879-4667AF09427B}";
        private const string PUBLIC_KEY = "<RSAKeyValue><Modulus>sW8CVRE90l4Hoy8Bewc/wiZAmcOTtPQtJJO0RjVL0mF0ai6uCzCDC/agl+lfuuTB2j9gRiwLeld/hqtSeciCDAKt32bBpbhS9Y8CpHsdnzic+QcZ6CZQVHSbpy3kICwC5kdlJy4P46eSxkk3LMp8HEboykSxgABRVay/9HTN+cU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// AcceptedInPast loads this value with FromXmlString, so a stored EA value can only be
        /// decrypted if it holds real key XML.
        /// </summary>
        private const string PRIVATE_KEY = "<RSAKeyValue>REPLACE_WITH_PRIVATE_KEY</RSAKeyValue>";
        #endregion // Fields

        #region Properties
        /// <summary>
        /// Kept in a static field so the named mutex stays referenced for the life of the process,
        /// which keeps the single-instance check in force.
        /// </summary>
        private static Mutex m_SingleInstance = null;
        private static string m_OutputDir;
        public static LogManager m_Logger;
        public static Version m_Version;
        public static string ExecutingFolder = String.Empty;
        public static string TDCOutputFolder;
        public static string TDCFolder;

        public static RegistryKey m_TDCKey = null;
        #endregion // Properties

        #region Methods
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                bool isNew;
                // Create a single instance mutex with a global name
                //  Each MRC that uses TDC will contain a unique GUID in this string.
                //     To create cmn_Program.GUID so that it will be unique on the 
                //     system, right click on cmn_Program.GUID, in the pop-up 
                //     properties window, click on the Tools menu item, and then 
                //     Create GUID.
                m_SingleInstance = new Mutex(false, m_Guid, out isNew);
                // A null or empty result here is read as "not enough free disk space" by the else
                // branch below.
                string outputDir = Helper.GetZipOutputDirectory();

                // Check for a single instance and make sure there is enough space
                if (isNew && outputDir != String.Empty && outputDir != null)
                {
                    // This runs before the logger exists because the log is written into the
                    // folder it returns.
                    m_OutputDir = CreateOutputFolders(outputDir);
                    m_Logger = new LogManager(m_OutputDir, false);

                    // Opened writable because the checks below update Version, WorkingDir and EA.
                    // It is null when the key is missing, and KeyExists then creates it.
                    m_TDCKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ALREREN\TDC", true);
                    ExecutingFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    m_Version = Assembly.GetExecutingAssembly().GetName().Version;

                    // Stays true on a first run, on a version upgrade (which deletes EA), and when
                    // the stored EA value is missing or does not verify.
                    bool promptEULA = true;
                    // No second instance and growing strong! Check if the current version has been run in the past
                    if (KeyExists())
                    {
                        // TDC.exe on disk is the same as that which was run before
                        if (VerifyVersion())
                        {
                            // Check the date it runs to see if it can continue to run
                            if (AcceptedInPast())
                            {
                                m_Logger.Info("User has accepted the EULA in the past...");
                                promptEULA = false;
                            }
                        }
                        else
                        {
                            string message = "This is an older version of TDC." + Environment.NewLine + "Please contact Velledex Process Management.";
                            m_Logger.Info(message);
                            MessageBox.Show(message, "Old TDC Version", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            // Exits before the EULA prompt or any collection when the registry
                            // records a newer version than this executable.
                            Environment.Exit(0);
                        }
                    }

                    // Enable visual effects for the application
                    Application.EnableVisualStyles();
                    // Prompt the user to accept the End User License Agreement
                    if (promptEULA)
                    {
                        // Initialize to the public key for the security dll
                        RSACryptoServiceProvider cipher = new RSACryptoServiceProvider();
                        // This cipher is never passed on. The form gets the key XML string
                        // instead.
                        cipher.FromXmlString(PUBLIC_KEY);

                        m_Logger.Info("Prompt EULA form...");
                        EulaForm eula = new EulaForm(m_Version,
                                                     m_Title,
                                                     PUBLIC_KEY,
                                                     m_Logger);
                        // Any result other than Yes, including closing the dialog, ends the
                        // process without collecting anything.
                        if (DialogResult.Yes != eula.ShowDialog())
                        {
                            m_Logger.Info("User did not accept EULA");
                            Environment.Exit(0);
                        }
                        else
                        {
                            try
                            {
                                Application.Run(new MainForm(m_OutputDir, m_Logger));
                            }
                            catch (Exception ex)
                            {
                                m_Logger.Debug(ex.Message);
                                m_Logger.Debug(ex.StackTrace);
                            }
                        }
                    }
                    // This was not their first run so just let the app do its thang
                    else
                    {
                        Application.Run(new MainForm(m_OutputDir, m_Logger));
                    }

                }
                else if (!isNew)
                {
                    MessageBox.Show("Another instance of TREX Data Collector is currently running!" + Environment.NewLine + Environment.NewLine
                                    + "Please wait until the current instance is complete.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // The message states an 8 GB minimum, but no size check is made in this
                    // method. This branch is reached only when the output directory came back null
                    // or empty.
                    MessageBox.Show("Current drive does not contain enough free disk space." + Environment.NewLine
                                    + "Minimum required disk space to run TREX Data Collector is 8 GB.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                // The logger can still be null if the failure happened while creating the output
                // folders or the logger itself.
                if (m_Logger != null)
                {
                    m_Logger.Fatal(ex.Message);
                    m_Logger.Close();
                }

                MessageBox.Show(m_Title + " has encountered an error." + Environment.NewLine + Environment.NewLine
                                + ex.Message + Environment.NewLine
                                + (ex.InnerException != null ? "  (" + ex.InnerException.Message + ")" : String.Empty) + Environment.NewLine + Environment.NewLine
                                + "Please contact Velledex Process Management.", "Error" + Environment.NewLine + ex.StackTrace,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Checks if the TDC key exists in the registry
        /// </summary>
        /// <returns>True if the key is found, otherwise false</returns>
        private static bool KeyExists()
        {
            // A missing key counts as a first run. It is created with the current values, so the
            // EULA is prompted.
            if (m_TDCKey == null)
            {
                CreateTDCKey();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the TDC key and its values in the registry
        /// </summary>
        public static void CreateTDCKey()
        {
            m_TDCKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ALREREN\TDC");
            SetRegValuesToCurrent();
        }

        /// <summary>
        /// Sets the registry with version and working directory
        /// </summary>
        private static void SetRegValuesToCurrent()
        {
            // m_Version and ExecutingFolder must be set before this is called, which Main does
            // before KeyExists.
            m_TDCKey.SetValue("Version", m_Version.ToString());
            m_TDCKey.SetValue("WorkingDir", ExecutingFolder);
        }

        /// <summary>
        /// Verifies the TDC version is the current version.
        /// </summary>
        private static bool VerifyVersion()
        {
            // do not match version
            string regVersion = m_TDCKey.GetValue("Version") as string;
            // initialize on first run
            if (regVersion == null)
            {
                SetRegValuesToCurrent();
            }
            else
            {
                // compare versions
                Version checkVersion = new Version(regVersion);
                int compResult = CompareVersion(m_Version, checkVersion);
                if (compResult < 0)
                {
                    return false;
                }
                else if (compResult > 0)
                {
                    // Newer build: record it and drop EA so the EULA is shown again.
                    SetRegValuesToCurrent();
                    m_TDCKey.DeleteValue("EA", false);  // allow promt for EULA again.
                }
                else
                {
                    // Same version: only the folder is refreshed, so the copy can be moved without
                    // asking again.
                    m_TDCKey.SetValue("WorkingDir", ExecutingFolder);
                }
            }
            return true;
        }

        /// <summary>
        /// Compares version v1 with version v2
        /// </summary>
        /// <param name="v1">The new version</param>
        /// <param name="v2">The old version</param>
        /// <returns>1 if v1 is greater than v2
        ///         -1 if v1 is less than v2 or 0 if they are equal to each other
        /// </returns>
        private static int CompareVersion(Version v1, Version v2)
        {
            if (v1.Major > v2.Major)
            {
                return 1;
            }
            if (v1.Major < v2.Major)
            {
                return -1;
            }
            if (v1.Minor > v2.Minor)
            {
                return 1;
            }
            if (v1.Minor < v2.Minor)
            {
                return -1;
            }
            if (v1.Build > v2.Build)
            {
                return 1;
            }
            if (v2.Build > v1.Build)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Parses a string into a version
        /// </summary>
        /// <param name="s">The string to parse</param>
        /// <returns>The new version
        ///          or null if the string was invalid</returns>
        private static Version GetVersion(string s)
        {
            try
            {
                s = s.Substring(0, s.LastIndexOf('.'));
                Version ver = new Version(s);
                return ver;
            }
            catch (Exception ex)
            {
                m_Logger.Error(s + " is not a valid LDY3 file. " + ex.GetBaseException());
                return null;
            }
        }

        /// <summary>
        /// Gets the encrypted EA info from the registry and decrypts it then checks validity
        /// </summary>
        /// <returns>True if TDC could run and false if it should not</returns>
        private static bool AcceptedInPast()
        {
            // The stored EA value is decrypted with the key loaded from PRIVATE_KEY.
            RSACryptoServiceProvider cipher = new RSACryptoServiceProvider();
            cipher.FromXmlString(PRIVATE_KEY);

            string value = m_TDCKey.GetValue("EA") as string;
            if (value != null)
            {
                value = Helper.Decrypt(cipher, value);
                m_Logger.Debug(value);
                // A null result from decryption, or a value that fails verification, counts as
                // never accepted.
                if (value != null && VerifyEA(value))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Checks if the EA has a valid disclaimer
        /// </summary>
        /// <param name="s">The disclaimer</param>
        /// <returns>True if it is vaild, otherwise false</returns>
        private static bool VerifyEA(string s)
        {
            int index = s.IndexOf('U');
            if (index != -1)
            {
                m_Logger.Debug("U exists");
                // ParseDT returns MinValue on failure, so a value that really parses to MinValue
                // is also rejected.
                if (ParseDT(s.Substring(0, index)).CompareTo(DateTime.MinValue) != 0)
                {
                    m_Logger.Debug("DateTime is valid");
                    if (s.Substring(index + 1).IndexOfAny(Path.GetInvalidPathChars()) == -1)
                    {
                        m_Logger.Info(s);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Parses a string into a date and time object
        /// </summary>
        /// <param name="s">The string to parse</param>
        /// <returns>The parsed DateTime if it was valid string, otherwise DateTime.MinValue</returns>
        private static DateTime ParseDT(string s)
        {
            try
            {
                // Only FormatException is caught, so other parse exceptions reach the caller.
                return DateTime.Parse(s, null, System.Globalization.DateTimeStyles.RoundtripKind);
            }
            catch (FormatException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Creates a TDC_Output in the targeted output folder targeted, then a TDC folder inside that,
        /// then a O folder inside TDC, and finally a 0 folder inside that.
        /// </summary>
        /// <param name="outputDirectory">Targeted output directory</param>
        /// <returns>The full path of the directory that was created</returns>
        private static string CreateOutputFolders(string outputDirectory)
        {
            // Create TDC_Output folder, if doesn't exist
            string outputDir = Path.Combine(outputDirectory, "TDC_Output");
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }
            TDCOutputFolder = outputDir;
            // Create TDC Folder, overwrite if necessary
            outputDir = Path.Combine(outputDir, "TDC");
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }
            else
            {
                // Clears the previous run's output before it is recreated empty.
                Helper.DeleteFolder(outputDir, true);
                Directory.CreateDirectory(outputDir);
            }
            TDCFolder = outputDir;
            // Create O folder, if doesn't exist
            outputDir = Path.Combine(outputDir, "O");
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }
            // Create 0 folder, if doesn't exist
            outputDir = Path.Combine(outputDir, "0");
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            return outputDir;
        }
        #endregion // Methods
    }
}
