namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Window message ids shared with the runtime process; both sides must use the same values.
    /// </summary>
    public enum RuntimeMessage
    {
        /// <summary>
        /// The message that serves as the basis for creating private messages. 
        /// If you send a private message with a value less than WmUser, 
        /// it could inadvertently cause a system task to be performed. 
        /// If, instead, the value is equal to or greater than WmUser, 
        /// you do not have to consider the possibility a system message is being triggered.
        /// </summary>
        WmUser = 1024,
        /// <summary>
        /// Values are WM_USER plus an offset, e.g. 1024 + 5007 = 6031.
        /// </summary>
        UmHostFileTransferStart = WmUser + 5007,
        UmHostFileTransferStop = WmUser + 5008,
        UmRuntimeFileUpdateAvailable = WmUser + 6001,
        /// <summary>
        /// Accepted and declined are the only replies RuntimeMessageWindow keeps.
        /// </summary>
        UmRuntimeFileUpdateAccepted = WmUser + 6002,
        UmRuntimeFileUpdateDeclined = WmUser + 6003,
        UmRuntimeStopAll = WmUser + 6004,
        UmRuntimeStartAll = WmUser + 6005,
        UmRuntimeUpdatesInstalled = WmUser + 6006,
        UmRuntimeSuspendAll = WmUser + 6007,
        UmRuntimeRestart = WmUser + 6008,
        UmHostAmsSyncPairingInfoChanged = WmUser + 5011,
    }
}
