namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Enumerates the possible Upgrade states.
    /// </summary>
    public enum UpgradeState
    {
        /// <summary>
        /// Upgrade has been requested, but hasn't begun running yet.
        /// </summary>
        Initial,

        /// <summary>
        /// Upgrade is Running
        /// </summary>
        Running,

        /// <summary>
        /// Upgrade has been paused.
        /// </summary>
        Paused,

        /// <summary>
        /// Upgrade has been cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Upgrade has completed.
        /// </summary>
        Completed
    }
}
