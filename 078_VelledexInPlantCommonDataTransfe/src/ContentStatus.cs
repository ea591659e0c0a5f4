namespace Velledex.InPlant.Common.DataTransferObjects
{
    /// <summary>
    /// The values are explicit and not contiguous. Code that casts numbers relies on them, so keep
    /// them unchanged.
    /// </summary>
    public enum ContentStatus
    {
        /// <summary>
        /// To represent an unassigned Status
        /// </summary>
        None = 0,
        /// <summary>
        /// To represent Installed as Status
        /// </summary>
        Installed = 4,
        /// <summary>
        /// To represent Uninstalled as Status
        /// </summary>
        Uninstalled = 8,
        /// <summary>
        /// To represent New as Status
        /// </summary>
        New = 25,
        Licensed,
        Removing,
        Removed,
        FutureVersion
    }
}
