namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDispatcher
{
    /// <summary>
    /// An enumeration of possible types of change in a session's state
    /// </summary>
    public enum SessionStateChangeType : int
    {
        /// <summary>
        /// No change in the sesson's state!
        /// </summary>
        None = 0,
        /// <summary>
        /// A new session has been created
        /// </summary>
        Created,
        /// <summary>
        /// The described amount of storage has been reserved for the session's data
        /// </summary>
        Reserved,
        /// <summary>
        /// The session has been paused and no data chunks are being offered for writing
        /// </summary>
        Paused,
        /// <summary>
        /// The session has been resumed and pending chunks are being offered again for writing
        /// </summary>
        Resumed,
        /// <summary>
        /// Some more bytes have been transfered and written into the destination file
        /// </summary>
        ProgressChanged,
        /// <summary>
        /// The data transfer for this sessioin has been cancelled and the session has been removed
        /// No more interaction with the session is recommmended
        /// </summary>
        Cancelled,
        /// <summary>
        /// All the data has been transferred and written to the destination file
        /// </summary>
        Completed,
        /// <summary>
        /// The session.s data manager has caught an error
        /// </summary>
        ErrorCaptured,
    }
}
