namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Static definition of the Update Service provider.
    /// </summary>
    public static class UpgradeService
    {
        /// <summary>
        /// The Update Service unique identifier in format supported by System.Guid type.
        /// </summary>
        public const string Id = "003952BD-9FD4-0777-B962-183242C8598B";

        /// <summary>
        /// The PC Edition Upgrade Service unique identifier in format supported by System.Guid type.
        /// </summary>
        public const string PcId = "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7";

        /// <summary>
        /// New application name is used in event log messages.
        /// </summary>
        public const string UpgradeUtilityApplicationName = "UpgradeUtility";

        /// <summary>
        /// The manifest.xml filename stored in an UpgradeUtility package.
        /// </summary>
        public const string ManifestFileName = "manifest.xml";
    }
}
