namespace Velledex.InPlant.Common.DataTransferObjects
{
    /// <summary>
    /// To know whether the content is normal or need reboot prior installation.
    /// </summary>
    public enum InstallType
    {
        /// <summary>
        /// No InstallType require.
        /// </summary>
        None,
        /// <summary>
        /// Application can install or upgrade without any reboot.
        /// </summary>
        Normal,

        /// <summary>
        /// Application require Reboot for install or upgrade.
        /// </summary>
        Reboot,
    }
}
