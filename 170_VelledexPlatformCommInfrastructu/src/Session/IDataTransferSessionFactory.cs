using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session
{
    /// <summary>
    /// An interface to a class facilitating creation of IDataTransferSession instances
    /// </summary>
    public interface IDataTransferSessionFactory
    {
        /// <summary>
        /// This creation method is supposed to be used for creating session instances from
        /// a string session id that is found in an inbound chunk message
        /// </summary>
        /// <param name="sessionId">The session ID</param>
        /// <param name="workingFolder">The base folder where the session will be hosted (all sessions have a tree of folders hosted in a base folder)</param>
        /// <param name="creationDate">Time of creation of the session</param>
        /// <param name="sourceServer">The server that generated the descriptor which the chunk is sent for</param>
        /// <param name="sourceApp">The server that generated the descriptor which the chunk is sent for</param>
        IDataTransferSession Create( string sessionId, string workingFolder, DateTime creationDate, string sourceServer, string sourceApp );

        /// <summary>
        /// This is an initialization type of constructor that is to be used
        /// </summary>
        /// <param name="sessionId">The session ID</param>
        /// <param name="workingFolder">The base folder where the session will be hosted (all sessions have a tree of folders hosted in a base folder)</param>
        /// <param name="isPaused">Set to true if the session has been paused</param>
        /// <param name="isReserved">Set to true if the session has already been reserved for the expected amount</param>
        /// <param name="creationDate">Time stamp when session gets created for the first time</param>
        /// <param name="storageSlotName">The smart storage slot name that is associated with the underlying destination folder</param>
        /// <param name="sourceServer">The server that the descriptor was found from who started this session</param>
        /// <param name="sourceApp">The app owning the data chunks</param>
        /// <param name="bytesReserved">Stores the number of bytes currently reserved for this session</param>
        /// <param name="bytesWritten">Number of bytes written so far</param>
        /// <param name="isFinished">Marks that no more write can be made and the file content is complete</param>
        IDataTransferSession Instantiate( string sessionId, string workingFolder, bool isPaused, bool isReserved, DateTime creationDate, string storageSlotName, string sourceServer, string sourceApp, long bytesReserved, long bytesWritten, bool isFinished );
    }
}
