namespace Velledex.Dragon.Licensing.Interface
{
    public class Constants
    {
        /// <summary>
        /// Service identifier in GUID form; LicenseServiceId aliases it, so changing this value
        /// changes both ids.
        /// </summary>
        public const string UpgradeServiceId = "003952BD-9FD4-0777-B962-183242C8598B";
        public const string LicenseServiceId = UpgradeServiceId;
        public const string LicenseStorageRegistryKeyName = "LicenseStorage";
        public const string LicenseRegistryPath = "Licensing";
        /// <summary>
        /// Application id used for activation, kept beside the registry names that locate stored
        /// licenses.
        /// </summary>
        public const string ActivationAppId = "ACTIVATION";

        /// <summary>
        /// The maximum number of days that a license will allow.  If a license has this limit
        /// it is considered to not have any expiry
        /// </summary>
        public const int NoLimitDuration = 999;

        /// <summary>
        /// String representation of the maximum date that a license will allow.  If a license has this limit
        /// it is considered to not have any expiry
        /// </summary>
        public const string NoLimitDateTime = "9999/12/31";
    }
}
