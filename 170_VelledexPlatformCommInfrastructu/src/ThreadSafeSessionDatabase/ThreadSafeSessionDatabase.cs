/*
 * Base for session stores that wrap an IDataTransferSessionDatabase. It checks the settings, the
 * wrapped database and the session factory, and reads the incoming folder once. It also owns
 * disposal, while creating sessions, exclusive access, update, delete and listing IDs are left
 * abstract. EnsureNotDisposed is the shared guard for use before touching these fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase
{
    public abstract class ThreadSafeSessionDatabase : IThreadSafeSessionDatabase, IDataTransferSessionProvider
    {
        protected readonly ILog Log = LogManager.Logger;
        protected readonly string IncomingFolder;
        protected readonly IDataTransferSessionDatabase SessionDatabase;
        protected readonly IDataTransferSessionFactory SessionFactory;
        /// <summary>
        /// Set by Dispose only after the wrapped database has been disposed, so if that Dispose
        /// throws, the flag stays false.
        /// </summary>
        protected bool IsDisposed;

        protected ThreadSafeSessionDatabase(ISettings settings,
            IDataTransferSessionDatabase sessionDatabase, IDataTransferSessionFactory sessionFactory)
        {
            if (settings == null)
            {
                Log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }
            if (sessionDatabase == null)
            {
                Log.Error("The session database is null");
                throw new ArgumentNullException("sessionDatabase");
            }
            if (sessionFactory == null)
            {
                Log.Error("The session factory is null");
                throw new ArgumentNullException("sessionFactory");
            }

            // Read under a fixed section key and passed through ExpandEnvironmentVariables. The
            // folder must exist when the object is built; otherwise construction fails with an
            // ArgumentException naming settings.
            IncomingFolder = settings.ReadValue<string>("002C0022-2697-0777-8992-54600EED57BC",
                "IncomingFolder").ExpandEnvironmentVariables();
            if (!Directory.Exists(IncomingFolder))
            {
                Log.Error("The incoming folder path does not exist: {0}", IncomingFolder);
                throw new ArgumentException("The incoming folder path contained in the settings does not exist", "settings");
            }

            this.SessionDatabase = sessionDatabase;
            SessionFactory = sessionFactory;
        }

        public void Dispose()
        {
            Log.Trace("Disposing the database");

            // Because this check runs first, a second Dispose throws ObjectDisposedException
            // instead of being ignored.
            EnsureNotDisposed();

            this.SessionDatabase.Dispose();
            IsDisposed = true;

            Log.Trace("The database has been disposed");
        }

        protected void EnsureNotDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException("ThreadSafeSessionDatabase", "The database has been disposed");
        }

        public abstract void Create(DataId dataId, string workingFolder, string sourceApp);
        public abstract IDataTransferSession TryAcquireExclusiveAccess(DataId dataId);
        public abstract void ReleaseExclusiveAccess(IDataTransferSession session);
        public abstract void Update(IDataTransferSession session);
        public abstract void Delete(IDataTransferSession session);
        public abstract IEnumerable<DataId> GetSessionIds();
    }
}
