/*
 * Holds string error codes, fixed key and file names, and settings read from the application and
 * user configuration stores. The two private ISettings instances are created when the outer class
 * is first used. The nested Timeout and Repositories classes read their values through those
 * instances no later than their own first use. They then keep those values for the life of the
 * process unless code assigns the public fields.
 */
using Velledex.InPlant.Common.Configurations;
using System;

namespace Velledex.InPlant.Application.Fred.Common.Helpers
{
    /// <summary>
    /// Class implementing ApplicationConstants
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        /// Error code for invalid content error  
        /// </summary>
        public const string DdImportInvalidFiles = "23502";

        /// <summary>
        ///  Error code for unsupported FDI message
        /// </summary>
        public const string DdImportUnsupportedFdi = "23531";

        /// <summary>
        /// Error code for general platform service error
        /// </summary>
        public const string PlatformServiceGeneralErrorCode = "40401";
        
        /// <summary>
        /// Application configuration
        /// </summary>
        private static readonly ISettings AppSettings = new AppConfigSettings(Configuration.Application);
        
        /// <summary>
        /// User configuration
        /// </summary>
        private static readonly ISettings UserSettings = new AppConfigSettings(Configuration.User);

        /// <summary>
        /// Both values come from application configuration, not user configuration, unlike the
        /// repository folders below.
        /// </summary>
        public static class Timeout
        {
            /// <summary>
            /// Convert.ToInt32 turns setting text such as "30000" into 30000 and a null value into
            /// 0. Non-numeric text throws during type initialization, so every later use of Timeout
            /// fails with TypeInitializationException.
            /// </summary>
            public static int InstallBaseRequestTimeout = Convert.ToInt32(AppSettings.GetValue("InstallBaseRequestTimeout"));
            public static int ContentInstallationRequestTimeout = Convert.ToInt32(AppSettings.GetValue("ContentInstallationRequestTimeout"));
        }

        /// <summary>
        /// Class implementing Repositories
        /// </summary>
        public static class Repositories
        {
            /// <summary>
            /// Each folder is the raw user setting value; no existence check or path normalisation
            /// is done here.
            /// </summary>
            public static string DordanorContentFolder = UserSettings.GetValue("DordanorLocalContentRepository");
            public static string IpsContentFolder = UserSettings.GetValue("IpsContentRepository");
            public static string IpsRegistrationFileFolder = UserSettings.GetValue("IpsRegistrationFileRepository");
            public static string DordanorInstallBaseFolder = UserSettings.GetValue("DordanorInstallBaseRepository");
            public static string DordanorProductFolder = UserSettings.GetValue("DordanorProductRepository");
            public static string IpsTranscribedFolder = UserSettings.GetValue("IpsTranscribedPackagesRepository");
            public static string PlatformIncomingFolder = UserSettings.GetValue("PlatformIncomingRepository");
        }

        /// <summary>
        /// Keys of the service contract data in a content's details.
        /// </summary>
        public static class ConstantNames
        {
            public const string AppId = "AppId";
            public const string CoverageName = "CoverageName";
            public const string ContractNumber = "ContractNumber";
            public const string StartDate = "StartDate";
            public const string EndDate = "EndDate";
            public const string DurationDays = "DurationDays";
            public const string ScsCode = "ScsCode";
            public const string ServiceDescription = "ServiceDescription";
            public const string ServiceName = "ServiceName";
            public const string SerialNumber = "SerialNumber";
        }

        /// <summary>
        /// Class implementing ProcessNames
        /// </summary>
        public static class ProcessNames
        {
            /// <summary>
            /// Held without an .exe suffix, unlike Resources.SystemUpdater.
            /// </summary>
            public const string UPGRADEPROCESSNAME = "UpgradeRequestReceiver";
        }

        /// <summary>
        /// Class implementing Resources
        /// </summary>
        public static class Resources
        {
            /// <summary>
            /// Includes the .exe extension, so it names a file rather than a process.
            /// </summary>
            public const string SystemUpdater = "SystemUpdater.exe";
        }
    }
}
