namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Schedules the end of the running application.
    /// </summary>
    public interface IApplicationExitManager
    {
        /// <summary>
        /// Ends the application after the delay.
        /// </summary>
        void RequestApplicationExit(int delayBeforeExitSeconds);
    }
}
