/*
 * Shared string constants for the upgrade service: the tags that name upgrade topics, an
 * application name, a set of setting key names, and identifiers and file names for the service.
 * All are const, so callers compile the literal values in, and changing one needs callers rebuilt.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public static class Constants
    {
        /// <summary>
        /// Upgrade Topic Tags
        /// </summary>
        public const string BrowseTopicTag = "BROWSE";
        /// <summary>
        /// Every topic tag is an upper-case literal, so any match against these strings must use
        /// the same casing unless it ignores case.
        /// </summary>
        public const string InstallTopicTag = "INSTALL";
        public const string UninstallTopicTag = "UNINSTALL";
        public const string RegistrationTopicTag = "REGISTRATION";
        public const string SystemTimeSyncTopicTag = "SYSTEMTIMESYNC";
        public const string UpdateTopicTag = "UPDATE";

        /// <summary>
        /// Application name paired with the topic tags above.
        /// </summary>
        public const string UpgradeReceiverApp = "UPGRADE_RECEIVER";

        /// <summary>
        /// Each key name string here equals its constant's identifier, but renaming a constant
        /// leaves the stored key string unchanged.
        /// </summary>
        public static class RegKeyName
        {
            public const string DiskSpaceLimit = "DiskSpaceLimit";
            public const string DelayBeforeRestartSeconds = "DelayBeforeRestartSeconds";
            public const string IncomingFolder = "IncomingFolder";
            public const string TempFolder = "TempFolder";
            public const string ContentsFolder = "ContentsFolder";
            public const string AuditFolder = "AuditFolder";
            public const string UnloadFilesFolder = "UnloadFilesFolder";

            public const string DevicesFolder = "DevicesFolder";
            public const string DevicesMetadataFolder = "DevicesMetadataFolder";

            public const string MetadataDbFilePath = "MetadataDbFilePath";
            public const string LicenseStorage = "LicenseStorage";

            public const string WindowsFolder = "WindowsFolder";
            public const string OverrideMode = "OverrideMode";
        }

        /// <summary>
        /// Typically Velledex.InPlant.Services.Platform.Upgrade.UpgradeService
        /// </summary>
        public static class UpgradeService
        {
            /// <summary>
            /// Kept as a string in GUID layout rather than as a Guid value, so any comparison
            /// against it works on text and is sensitive to format and case.
            /// </summary>
            public const string Id = "003952BD-9FD4-0777-B962-183242C8598B";

            // PC is assumed to be only supported IPC hardware platform for the 1st release of Upgrade service product line.
            public const string PcId = "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7";
            public const string UpgradeUtilityApplicationName = "UpgradeUtility";

            /// <summary>
            /// Fixed file names for the manifest and the audit repository.
            /// </summary>
            public const string ManifestFileName = "manifest.xml";
            public const string AuditRepositoryFileName = "AuditRepository.txt";
        }
    }
}
