namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    /// <summary>
    /// Indicates the status state of Large Data Transfer
    /// </summary>
    public enum TransferringState
    {
        /// <summary>
        /// File details are not specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// File is created on server.
        /// </summary>
        Created,

        /// <summary>
        /// Memory is reserved on client.
        /// </summary>
        Reserved,

        /// <summary>
        /// File transfer is paused.
        /// </summary>
        Paused,

        /// <summary>
        /// File transfer resumed.
        /// </summary>
        Resumed,

        /// <summary>
        /// File transfer is in progress.
        /// </summary>
        InProgress,

        /// <summary>
        /// File transfer is cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        /// File transfer is completed. 
        /// </summary>
        Completed,

        /// <summary>
        /// File transfer is added to the ones the status receiver reports.
        /// </summary>
        Added,

        /// <summary>
        /// File transfer has failed.
        /// </summary>
        SendingFailed,

        // The status receiver's names for the states above.
        SendingInitiated = Created,
        SendingInitiationWaiting = Reserved,
        SendingInProgress = InProgress,
        SendingInitiatedFailed = Cancelled,
        SendingOk = Completed
    }
}
