/*
 * Declares the Windows console control hook. SetConsoleCtrlHandler registers a callback that
 * receives a CtrlType signal and returns true when it handled the signal.
 */
namespace FileTransferUtility.App.Console
{
    using System;
    using System.Runtime.InteropServices;

    public static class Native
    {
        #region Public Methods

        [DllImport("Kernel32", EntryPoint = "SetConsoleCtrlHandler")]
        public static extern bool SetConsoleCtrlHandler(SetConsoleCtrlEventHandler handler, bool add);

        #endregion

        #region Public Delegates

        public delegate bool SetConsoleCtrlEventHandler(CtrlType sig);

        #endregion

        #region Public Enums

        public enum CtrlType
        {
            CTRL_C_EVENT = 0, 

            CTRL_BREAK_EVENT, 

            CTRL_CLOSE_EVENT, 

            /// <summary>
            /// The numbering skips 3 and 4, so logoff is 5 and shutdown implicitly 6.
            /// </summary>
            CTRL_LOGOFF_EVENT = 5, 

            CTRL_SHUTDOWN_EVENT
        }

        #endregion
    }
}
