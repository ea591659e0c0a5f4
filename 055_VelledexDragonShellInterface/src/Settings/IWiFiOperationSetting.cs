namespace Velledex.Dragon.Shell.Interface.Settings
{
    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Interface to define a setting where the Active, Locked and Level properities exist
    /// </summary>
    public interface IWiFiOperationSetting
    {
        /// <summary>
        /// Gets a value indicating whether use WiFi ANytime is Active.
        /// </summary>
        /// <value><c>true</c> if Active; otherwise, <c>false</c>.</value>
        bool Active { get; }

        /// <summary>
        /// Gets a value indicating whether use WiFi Anytime is Locked.
        /// </summary>
        /// <value><c>true</c> if Locked; otherwise, <c>false</c>.</value>
        bool Locked { get; }

        /// <summary>
        /// Gets the level of the setting.
        /// </summary>
        /// <value>The level.</value>
        WiFiLevel Level { get; }
    }
}
