namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    /// <summary>
    /// State of large data transfer (LDT)
    /// </summary>
    public enum LargeDataTransferState
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0,
        
        /// <summary>
        /// The initial state, i.e. the state before the
        /// Begin transfer was invoked on this transfer.
        /// </summary>
        Initial,
        
        /// <summary>
        /// The running state, i.e. the state after the
        /// Begin transfer was invoked, and it has 
        /// begun the transfer process.
        /// </summary>
        Running,
 
        /// <summary>
        /// The paused state, i.e. the state after the
        /// Pause is invoked, and the Begin method
        /// has not returned yet.
        /// </summary>
        Paused,
        
        /// <summary>
        /// The cancelled state, i.e. the state after the
        /// Cancel is invoked, and the Begin method
        /// has not returned yet.
        /// </summary>
        Cancelled,
        
        /// <summary>
        /// The completed state, i.e. the state after the
        /// Begin method has returned.
        /// </summary>
        Completed,

        Succeeded = Completed
    }
}
