using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase
{
    /// <summary>
    /// "Coarse-grained" (but thread safe) session database for large data transfer.
    /// A simple way to make a "fine-grained" (per session) locking mechanism would be to create a hash map of locks:
    /// One lock per data session (where a "data session" has a unique identifier).
    /// </summary>
    public class CoarseGrainedThreadSafeSessionDatabase : ThreadSafeSessionDatabase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <param name="sessionDatabase">Session database</param>
        /// <param name="sessionFactory">Session factory</param>
        public CoarseGrainedThreadSafeSessionDatabase(ISettings settings, IDataTransferSessionDatabase sessionDatabase,
            IDataTransferSessionFactory sessionFactory) : base(settings, sessionDatabase, sessionFactory)
        {
        }

        /// <see cref="ThreadSafeSessionDatabase.Create"/>
        /// <remarks>
        /// Must be synchronized for multiple accesses.
        /// </remarks>
        public override void Create(DataId dataId, string workingFolder, string sourceApp)
        {
            if (dataId == null)
            {
                Log.Error("The dataId is null or empty");
                throw new ArgumentNullException("dataId", "The dataId cannot be null");
            }

            Log.Trace("Creating a new session. {0}", dataId);
            EnsureNotDisposed();

            // try to avoid a dead lock (the critical section must be in a try finally)
            IDataTransferSession session;
            // The existence check and the insert share one lock, so two concurrent calls with the
            // same id and source server cannot both pass the check and insert duplicates.
            lock (SessionDatabase)
            {
                // A session is keyed by the pair of id and source server, so the same id from two
                // servers gives two separate sessions.
                if (SessionDatabase.Exists(dataId.Id, dataId.SourceServer))
                {
                    Log.Error("The session already exists: {0}", dataId);
                    throw new ArgumentException(string.Format("The session already exists: {0}", dataId),
                        "dataId");
                }

                // A null or empty working folder falls back to IncomingFolder.
                session = SessionFactory.Create(dataId.Id,
                    (string.IsNullOrEmpty(workingFolder) ? IncomingFolder : workingFolder),
                    DateTime.Now,
                    dataId.SourceServer,
                    sourceApp);
                
                SessionDatabase.Insert(session);
            } // end of lock

            Log.Trace("The session has been created");
        }

        /// <see cref="ThreadSafeSessionDatabase.TryAcquireExclusiveAccess"/>
        /// <remarks>
        /// This temporarily locks the whole database.
        /// </remarks>
        public override IDataTransferSession TryAcquireExclusiveAccess(DataId dataId)
        {
            Log.Trace("Trying to acquire an exclusive access for a session (actually, for the whole database). {0}",
                dataId);
            EnsureNotDisposed();

            // Acquire an exclusive (coarse grained) access
            Monitor.Enter(SessionDatabase);

            // On a non-null return the monitor stays held, and the caller must pass the session to
            // ReleaseExclusiveAccess on the same thread. Until then every other thread blocks on
            // every operation of this database.
            IDataTransferSession session = null;

            try
            {
                if (SessionDatabase.Exists(dataId.Id, dataId.SourceServer))
                {
                    // Find the session by its ID and source server
                    session = SessionDatabase.GetSessions().Single(s => s.SessionId.Cmp(dataId.Id) && s.SourceServer.Cmp(dataId.SourceServer));
                    Log.Trace("An exclusive access for the session has been acquired (actually, for the whole database)");
                }
                else
                {
                    // No session was found
                    Log.Trace("No session exists in the database. Nothing to return");
                    // On a null return nothing is held, so the caller must not release anything.
                    Monitor.Exit(SessionDatabase);
                }
            }
            catch
            {
                // A failed lookup (a null dataId among them) holds nothing either.
                Monitor.Exit(SessionDatabase);
                throw;
            }

            return session;
        }

        /// <see cref="ThreadSafeSessionDatabase.ReleaseExclusiveAccess(IDataTransferSession)"/>
        /// <remarks>
        /// This releases a previously acquired lock on the whole database.
        /// </remarks>
        public override void ReleaseExclusiveAccess(IDataTransferSession session)
        {
            Log.Trace("Releasing an exclusive access from a session (actually, from the whole database)");
            EnsureNotDisposed();

            // A null session throws here, before Monitor.Exit, so a null result from
            // TryAcquireExclusiveAccess never releases a lock.
            if (session == null)
            {
                Log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            Log.Trace("Session ID: {0}", session.SessionId);
            // Monitor is thread-affine: calling this from a thread that does not own the lock
            // throws SynchronizationLockException. Monitor is also reentrant, so a thread holding
            // exclusive access can still call Update or Delete without deadlocking, and each
            // acquire needs exactly one release.
            Monitor.Exit(SessionDatabase);
            Log.Trace("An exclusive access has been released (from the whole database)");
        }

        /// <see cref="ThreadSafeSessionDatabase.Update(IDataTransferSession)"/>
        /// <remarks>
        /// Must be synchronized for multiple accesses.
        /// </remarks>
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

            // try to avoid a dead lock (the critical section must be in a try finally)
            lock (SessionDatabase)
            {
                // The check and the write run under the same lock, so no other thread can delete
                // the session between them.
                if (!SessionDatabase.Exists(session))
                {
                    Log.Error("The session does not exist: {0}", session.SessionId);
                    throw new ArgumentException(string.Format("The session does not exist: {0}", session.SessionId),
                        "session");
                }

                SessionDatabase.Update(session);
            } // end of lock

            Log.Trace("The session has been updated");
        }

        /// <see cref="ThreadSafeSessionDatabase.Delete(IDataTransferSession)"/>
        /// <remarks>
        /// Must be synchronized for multiple accesses.
        /// </remarks>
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

            // try to avoid a dead lock (the critical section must be in a try finally)
            lock (SessionDatabase)
            {
                if (!SessionDatabase.Exists(session))
                {
                    Log.Error("The session does not exist: {0}", session.SessionId);
                    throw new ArgumentException(string.Format("The session does not exist: {0}", session.SessionId),
                        "session");
                }

                SessionDatabase.Delete(session);
            } // end of lock

            Log.Trace("The session has been deleted");
        }

        /// <see cref="ThreadSafeSessionDatabase.GetSessionIds"/>
        /// <remarks>
        /// Must be synchronized for multiple accesses.
        /// </remarks>
        public override IEnumerable<DataId> GetSessionIds()
        {
            Log.Trace("Populating a list of session IDs");
            EnsureNotDisposed();

            List<DataId> sessionIds;
            lock (SessionDatabase)
            {
                // ToList builds the list inside the lock; a deferred Select would enumerate the
                // store after the lock was released. An empty store gives an empty list, not null.
                sessionIds = SessionDatabase.GetSessions().Select(s => new DataId(s.SessionId, s.SourceServer)).ToList();
            }

            Log.Trace("The list of session IDs has been populated. Found: {0}", sessionIds.Count);
            return sessionIds;
        }
    }
}
