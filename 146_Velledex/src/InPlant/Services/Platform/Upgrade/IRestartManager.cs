namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Schedules a restart of the operating system.
    /// </summary>
    public interface IRestartManager
    {
        /// <summary>
        /// Restarts the operating system after the delay.
        /// </summary>
        void RequestOsRestart(int delayBeforeRestartSeconds);
    }
}
