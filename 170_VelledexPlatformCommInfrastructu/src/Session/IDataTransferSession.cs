using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session
{
    /// <summary>
    /// An interface for accessing details of the session, including session's identification token,
    /// the correspnding target folder, timestamps etc.
    /// </summary>
    public interface IDataTransferSession
    {
        /// <summary>
        /// Raised when reservation against disk is in progress
        /// </summary>
        event EventHandler<ReservationProgressEventArgs> ReservationProgress;

        /// <summary>
        /// The unique identification token of the session
        /// </summary>
        string SessionId { get; }

        /// <summary>
        /// The folder where both the data file and supplement files are stored
        /// reachable by a full path
        /// </summary>
        string WorkingFolder { get; }

        /// <summary>
        /// True when the session has been reserved for specific number of bytes
        /// </summary>
        bool IsReserved { get; }

        /// <summary>
        /// The Date and time of the session's creation
        /// </summary>
        DateTime CreationDate { get; }

        /// <summary>
        /// Contains the name of the storage slot that has been registered and is associated with
        /// the underlying folder
        /// </summary>
        string StorageSlotName { get; }

        /// <summary>
        /// Contains the name of the server from which the data chunks are sourced
        /// </summary>
        string SourceServer { get; }

        /// <summary>
        /// Contains the name of the app from which the data chunks are sourced
        /// </summary>
        string SourceApp { get; }

        /// <summary>
        /// Stores the number of bytes currently reserved for this session
        /// </summary>
        long BytesReserved { get; }

        /// <summary>
        /// Stores the number of bytes that have been written to the target file
        /// </summary>
        long BytesWritten { get; }

        /// <summary>
        /// Meaning no further write can be made to this session and it should be
        /// completed
        /// </summary>
        bool IsFinished { get; }

        /// <summary>
        /// True if the session is currently paused, False if it is running
        /// </summary>
        bool IsPaused { get; set; }

        /// <summary>
        /// Stores the name of the storage slot that has been registered and found
        /// accessible
        /// </summary>
        void AssignStorageSlotName( string storageSlotName );

        /// <summary>
        /// Reserves the destination storage for the specified number of bytes
        /// </summary>
        /// <param name="numberOfBytes">A value that specifies the number of bytes that should be reserved as continueous chunk</param>
        void Reserve( long numberOfBytes );

        /// <summary>
        /// Reverses the reservation applied by the Reserve() method
        /// </summary>
        void Unreserve();

        /// <summary>
        /// Sends a chunk of data belonging to the data for the session
        /// </summary>
        /// <param name="offset">The offset of the chunk inside the entire data</param>
        /// <param name="buffer">The buffer containig the chunk to be written</param>
        void Write( long offset, byte[] buffer );

        /// <summary>
        /// Marks that all the data has been finished transferring to the destination location.
        /// The current IDataTransferSession isntance cannot be used any more after making this call
        /// </summary>
        void Finish();
    }
}
