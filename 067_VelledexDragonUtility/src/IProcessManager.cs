namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Specifies methods to managment Dragon runtime.
    /// </summary>
    public interface IProcessManager
    {
        /// <summary>
        /// Sends a resume all async (without blocking).
        /// </summary>
        void BeginResume();

        /// <summary>
        /// Sends a stop all async (without blocking). Stops every runtime service, cleans up any resources allocated by the runtime, and shuts down the runtime.
        /// </summary>
        void BeginStop(int delayBeforeStop = 1);

        /// <summary>
        /// Sends a refresh all async (without blocking). Refreshes the configuration of all runtime services.
        /// </summary>
        void BeginRefresh();

        /// <summary>
        /// Sends a restart all async (without blocking). Stops every runtime service, cleans all resources allocated by the runtime, then restarts all runtime services.
        /// </summary>
        /// <param name="delayBeforeRestart">Allows to wait specified seconds before restart</param>
        void BeginRestart(int delayBeforeRestart = 1);
    }
}
