using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase;

using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase
{
    /// <summary>
    /// A single monitor on SessionDatabase guards the disk database and the in-memory map, while
    /// each session carries its own lock for exclusive use by one caller at a time.
    /// </summary>
    public class FineGrainedThreadSafeSessionDatabase : ThreadSafeSessionDatabase
    {
        /// <summary>
        /// Each key maps to exactly one wrapper, so every caller for that session waits on the same
        /// lock. This map is touched only while holding the SessionDatabase lock.
        /// </summary>
        private readonly Dictionary<DataId, SynchronizedDataTransferSession> _instantiatedSessions = new Dictionary<DataId, SynchronizedDataTransferSession>();             //  A list of sessions maintained in memory and serialized to a database

        public FineGrainedThreadSafeSessionDatabase(ISettings settings, IDataTransferSessionDatabase sessionDatabase, IDataTransferSessionFactory sessionFactory)
            : base(settings, sessionDatabase, sessionFactory)
        { }

        /// <summary>
        ///     Creates a new transmission session.
        /// </summary>
        /// <param name="dataId">
        ///     The ID used to identify a session. Should not be empty or null.
        /// <exception cref="ArgumentException">
        ///     A session with the same session Id already exists.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     Session Id is null.
        /// </exception>
        public override void Create(DataId dataId, string workingFolder, string sourceApp)
        {
            if (dataId == null)
            {
                Log.Error("The sessionId is null or empty");
                throw new ArgumentException("The sessionId cannot be empty", "dataId");
            }

            Log.Trace("Creating a new session. {0}", dataId);
            EnsureNotDisposed();

            IDataTransferSession session;

            // The existence check, insert and map addition happen under one lock, so two creates
            // for the same ID cannot both succeed.
            lock (SessionDatabase)
            {
                if (SessionDatabase.Exists(dataId.Id, dataId.SourceServer))
                {
                    Log.Error("The session already exists: {0}", dataId);
                    throw new ArgumentException(string.Format("The session already exists: {0}", dataId), "dataId");
                }

                // An empty or null working folder falls back to IncomingFolder.
                session = SessionFactory.Create(dataId.Id, string.IsNullOrEmpty(workingFolder) ? IncomingFolder : workingFolder, DateTime.Now, dataId.SourceServer, sourceApp);
                SessionDatabase.Insert(session);
                AddSession(dataId, new SynchronizedDataTransferSession(session));
            }

            Log.Trace("The session has been created");
        }

        /// <summary>
        ///     Tries to acquire an exclusive access for a session.
        /// </summary>
        /// <param name="dataId">
        ///     The ID of a session to obtain an exclusive access for.
        /// </param>
        /// <returns>
        ///     The session on which the code can perform operations, or null if the session does not exist.
        /// </returns>
        public override IDataTransferSession TryAcquireExclusiveAccess(DataId dataId)
        {
            Log.Trace("Trying to acquire an exclusive access for a session. ID: {0}", dataId);
            EnsureNotDisposed();

            // Get an instance
            SynchronizedDataTransferSession instantiatedSession;

            lock (SessionDatabase)
            {
                if (!SessionExists(dataId))
                {
                    Log.Trace("The session is not in the list of instantiated sessions");
                    
                    // The session had been serialized to database
                    if (!SessionDatabase.Exists(dataId.Id, dataId.SourceServer))
                    {
                        Log.Trace("No session exists in the database. Nothing to return");
                        return null;
                    }

                    // Retrieve from the database and add to the list of currently instantiated sessions
                    var session = SessionDatabase.GetSessions().Single(s => s.SessionId.Cmp(dataId.Id) && s.SourceServer.Cmp(dataId.SourceServer));
                    AddSession(dataId, new SynchronizedDataTransferSession(session));

                    Log.Trace("The session has been instantiated");
                }

                instantiatedSession = GetSession(dataId);
            }


            // Try acquiring a lock
            instantiatedSession.AcquireLock();

            // To make sure the lock acquiring thread hasn't deleted this session from the database by the previous owner
            try
            {
                lock (SessionDatabase)
                {
                    if (!SessionDatabase.Exists(dataId.Id, dataId.SourceServer) || !SessionExists(dataId) || !ReferenceEquals(GetSession(dataId), instantiatedSession))
                    {
                        Log.Warn("The session has been deleted by the previous owner during the lock acquiring. Nothing to return");
                        instantiatedSession.ReleaseLock();

                        return null;
                    }
                }
            }
            catch
            {
                // A failed check holds nothing either, or the session would stay locked.
                instantiatedSession.ReleaseLock();
                throw;
            }

            Log.Trace("An exclusive access for the session has been acquired");
            return instantiatedSession;
        }

        /// <summary>
        ///     Releases an exclusive lock for a session.
        /// </summary>
        /// <param name="session">
        ///     The session to release.
        /// </param>
        public override void ReleaseExclusiveAccess(IDataTransferSession session)
        {
            Log.Trace("Releasing an exclusive access from a session");
            EnsureNotDisposed();

            if (session == null)
            {
                Log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            Log.Trace("Session ID: {0}", session.SessionId);

            // Only wrappers handed out by TryAcquireExclusiveAccess can be released, because the
            // lock lives on the wrapper.
            var synchronizedSession = session as SynchronizedDataTransferSession;
            if (synchronizedSession == null)
            {
                Log.Error("The session is not a synchronized session: {0}", session);
                throw new ArgumentException(string.Format("The session is not a synchronized session: {0}", session), "session");
            }

            synchronizedSession.ReleaseLock();
            Log.Trace("An exclusive access has been released");
        }

        /// <summary>
        ///     Persistently stores the changes applied to a specified session.
        /// </summary>
        /// <param name="session">
        ///     The session to update.
        /// </param>
        public override void Update(IDataTransferSession session)
        {
            Log.Trace("Updating a session");
            EnsureNotDisposed();

            if (session == null)
            {
                Log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            Log.Trace("Session ID: {0}", session.SessionId);

            lock (SessionDatabase)
            {
                if (!SessionDatabase.Exists(session))
                {
                    Log.Error("The session does not exist: {0}", session.SessionId);
                    throw new ArgumentException(string.Format("The session does not exist: {0}", session.SessionId), "session");
                }

                SessionDatabase.Update(session);
            }

            Log.Trace("The session has been updated");
        }

        /// <summary>
        ///     Delets a session from the database.
        /// </summary>
        /// <param name="session">
        ///     The session to delete.
        /// </param>
        public override void Delete(IDataTransferSession session)
        {
            Log.Trace("Deleting a session");
            EnsureNotDisposed();

            if (session == null)
            {
                Log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            Log.Trace("Session ID: {0}", session.SessionId);

            lock (SessionDatabase)
            {
                if (!SessionDatabase.Exists(session))
                {
                    Log.Error("The session does not exist: {0}", session.SessionId);
                    throw new ArgumentException(string.Format("The session does not exist: {0}", session.SessionId), "session");
                }

                SessionDatabase.Delete(session);
                // The wrapper is dropped from the map so a later acquire for the same ID reloads
                // from disk or finds nothing.
                RemoveSession(new DataId(session.SessionId, session.SourceServer));
            }
            
            Log.Trace("The session has been deleted");
        }

        /// <summary>
        ///     Obtains the list of session IDs that the database contains.
        /// </summary>
        /// <returns>
        ///     A list of session IDs that the database contains.
        /// </returns>
        public override IEnumerable<DataId> GetSessionIds()
        {
            Log.Trace("Populating a list of session IDs");
            EnsureNotDisposed();

            List<DataId> sessionIds;

            lock (SessionDatabase)
            {
                sessionIds = SessionDatabase.GetSessions().Select(s => new DataId(s.SessionId, s.SourceServer)).ToList();
            }

            Log.Trace("The list of session IDs has been populated. Found: {0}", sessionIds.Count);

            return sessionIds;
        }

        #region Implementation

        /// <summary>
        ///     Adds a fine-grained lock to the session so it is no longer locked from accessing within <see cref="IDataTransferSessionDatabase"/>.
        /// </summary>
        /// <param name="dataId">
        ///     The session ID and source server.
        /// </param>
        /// <param name="session">
        ///     The session to lock.
        /// </param>
        private void AddSession(DataId dataId, SynchronizedDataTransferSession session)
        {
            // Dictionary.Add throws on a duplicate key. Callers reach it only after checking that
            // the key is absent, while holding the database lock.
            _instantiatedSessions.Add(dataId, session);
        }

        /// <summary>
        ///     Removes all fine-grained locks for a session with specific session ID and server name.
        /// </summary>
        /// <param name="dataId">
        ///     The session ID and source server of interest.
        /// </param>
        private void RemoveSession(DataId dataId)
        {
            _instantiatedSessions.Remove(dataId);
        }
        
        /// <summary>
        ///     Whether a session exists in the list of currently instantiated sessions.
        /// </summary>
        /// <param name="dataId">
        ///     The ID and source server of the session.
        /// </param>
        /// <returns>
        ///     Whether a session exists in the list of currently instantiated sessions.
        /// </returns>
        private bool SessionExists(DataId dataId)
        {
            return _instantiatedSessions.ContainsKey(dataId);
        }

        /// <summary>
        ///     Retrieves a lock object associated with the specified session.
        /// </summary>
        /// <param name="dataId">
        ///     The ID of the session to retrieve a lock object for.
        /// </param>
        /// <returns>
        ///     The session lock object associated with the specified session.
        /// </returns>
        private SynchronizedDataTransferSession GetSession(DataId dataId)
        {
            return _instantiatedSessions[dataId];
        }

        #endregion
    }
}
