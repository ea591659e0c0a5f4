namespace Velledex.Dragon.Utility
{
    using System;

    /// <summary>
    /// Specifies methods for managment Dragon runtime.
    /// </summary>
    public class ProcessManager : IProcessManager
    {
        /// <summary>
        /// Every request goes through this window; the runtime handle it targets is fixed when the
        /// window is built.
        /// </summary>
        private readonly IRuntimeMessageWindow _messageWindow;

        public ProcessManager(IRuntimeMessageWindow messageWindow)
        {
            if (messageWindow == null)
            {
                throw new ArgumentNullException("messageWindow");
            }

            this._messageWindow = messageWindow;
        }

        /// <summary>
        /// Sends a resume all async (without blocking).
        /// </summary>
        public void BeginResume()
        {
            // Posts without waiting, so a return from here does not mean the runtime has resumed.
            this._messageWindow.PostMessage(RuntimeMessage.UmRuntimeStartAll);
        }

        /// <summary>
        /// Sends a stop all async (without blocking). Stops every runtime service, cleans up any resources allocated by the runtime, and shuts down the runtime.
        /// </summary>
        public void BeginStop(int delayBeforeStop = 1)
        {
            // The delay rides in lParam; wParam carries this process id so the runtime can tell
            // who sent it.
            this._messageWindow.PostMessage(RuntimeMessage.UmRuntimeStopAll, delayBeforeStop);
        }

        /// <summary>
        /// Sends a refresh all async (without blocking). Refreshes the configuration of all runtime services.
        /// </summary>
        public void BeginRefresh()
        {
            this._messageWindow.PostMessage(RuntimeMessage.UmRuntimeUpdatesInstalled);
        }

        /// <summary>
        /// Sends a restart all async (without blocking). Stops every runtime service, cleans all resources allocated by the runtime, then restarts all runtime services.
        /// </summary>
        /// <param name="delayBeforeRestart">Allows to wait specified seconds before restart</param>
        public void BeginRestart(int delayBeforeRestart = 1)
        {
            // Same layout as stop: wParam is the sender process id, lParam the delay in seconds.
            this._messageWindow.PostMessage(RuntimeMessage.UmRuntimeRestart, delayBeforeRestart);
        }
    }
}
