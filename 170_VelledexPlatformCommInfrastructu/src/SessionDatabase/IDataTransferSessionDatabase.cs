using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase
{
    /// <summary>
    /// An interface for accessing the database holding persistent data of the data transfer sessions
    /// data
    /// </summary>
    public interface IDataTransferSessionDatabase : IDisposable
    {
        /// <summary>
        /// Inserts a record in the database storing the specified session
        /// </summary>
        /// <param name="session">An IDataTransferSession instance whose data need to be persisted</param>
        void Insert( IDataTransferSession session );

        /// <summary>
        /// Gets the details of all sessions recorded inside the database
        /// </summary>
        IEnumerable<IDataTransferSession> GetSessions();

        /// <summary>
        /// Lookups up the database for a session instance
        /// </summary>
        /// <param name="sessionId">The session id to look for</param>
        /// <param name="sourceServer">The source server associated with the session id</param>
        bool Exists( string sessionId, string sourceServer );

        /// <summary>
        /// Lookups up the database for a session instance
        /// </summary>
        /// <param name="session">An IDataTransferSession instance whose corresponding record will be looked for</param>
        bool Exists( IDataTransferSession session );

        /// <summary>
        /// Updates the database with the latest data from the specified session. 
        /// </summary>
        /// <param name="session">An IDataTransferSession instance whose corresponding record needs to be updated in the database</param>
        void Update( IDataTransferSession session );

        /// <summary>
        /// Deletes the specified session from the database
        /// </summary>
        /// <param name="session">An IDataTransferSession instance whose corresponding record needs to be deleted from the database</param>
        void Delete( IDataTransferSession session );
    }
}
