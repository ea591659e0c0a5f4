using System;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase
{
    /// <summary>
    /// Gives serialised access to persisted sessions by data id. A session got from
    /// TryAcquireExclusiveAccess must be handed back through ReleaseExclusiveAccess, otherwise
    /// other threads stay blocked from it. Update and Delete are expected to be called while that
    /// access is held, and after every Write, so that the stored byte counts match the file for
    /// resume.
    /// </summary>
    public interface IThreadSafeSessionDatabase : IDisposable
    {
        /// <summary>
        /// Creates a new session for the specified session ID and source host
        /// </summary>
        /// <param name="dataId">The data id of the session to create</param>
        /// <param name="workingFolder">The destination folder where the file is to be transferred</param>
        /// <param name="sourceApp">The source CODESYS.V3 instance name</param>
        void Create( DataId dataId, string workingFolder, string sourceApp );

        /// <summary>
        /// Gets an exclusive access to the underlying data transfer session instance
        /// </summary>
        /// <param name="dataId">The data id of the session to acquire exclusive access to</param>
        IDataTransferSession TryAcquireExclusiveAccess( DataId dataId );

        /// <summary>
        /// Release the previously acquired exclusive access to the session instance which
        /// enables access by other threads
        /// </summary>
        /// <param name="session">The session instance to acquire release the access to</param>
        void ReleaseExclusiveAccess( IDataTransferSession session );

        /// <summary>
        /// This method should be called after each call to IDataTransferSession.Write(int,byte[])
        /// to update the database record of the session
        /// </summary>
        /// <param name="session">The session instance to update</param>
        void Update( IDataTransferSession session );

        /// <summary>
        /// Deletes the specified session from the list of active sessions
        /// </summary>
        /// <param name="session">The session to be deleted</param>
        void Delete( IDataTransferSession session );
    }

}
