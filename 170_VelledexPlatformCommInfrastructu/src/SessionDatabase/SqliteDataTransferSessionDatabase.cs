/*
 * Persists data transfer sessions as rows of one SQLite table, with the pair of session ID and
 * source server used to find a session. The constructor checks its arguments and creates the table
 * if it is missing, so every later call can assume it exists. Each public operation takes a lock
 * named after the database file's name, opens its own connection and runs one parameterised
 * statement. It closes everything before returning, so no connection or command outlives a call.
 * Rows read back are turned into session objects through the injected factory.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase
{
    public class SqliteDataTransferSessionDatabase : IDataTransferSessionDatabase, IDisposable
    {
        /// <summary>
        /// This is the only table used. Statements splice this name in with string.Format, while
        /// every value goes in as a parameter.
        /// </summary>
        private const string TableNameSessions = "tblSessions";
        private readonly ILog _log = LogManager.Logger;
        private readonly IDataTransferSessionFactory _sessionFactory;
        /// <summary>
        /// This path is handed to every connection. Its name part, without the directory, also
        /// names the lock, so two databases whose files share a name in different folders share one
        /// lock name.
        /// </summary>
        private readonly string _fileName;

        public SqliteDataTransferSessionDatabase(string fileName, IDataTransferSessionFactory sessionFactory)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                _log.Error("The file name is null or empty");
                throw new ArgumentException("The file name cannot be empty", "fileName");
            }
            if (sessionFactory == null)
            {
                _log.Error("The session factory is null");
                throw new ArgumentNullException("sessionFactory");
            }

            _fileName = fileName;
            _sessionFactory = sessionFactory;

            // This runs before the object can be used, so if the table statement throws,
            // construction fails rather than a later call.
            EnsureTableCreated();
        }

        /// <summary>
        /// Nothing is held between calls, because each method opens and disposes its own
        /// connection.
        /// </summary>
        public void Dispose()
        {
            _log.Trace("Disposing the database: nothing to do");
        }

        /// <summary>
        /// Adds a row without checking for an existing one with the same session ID and source
        /// server. The schema has no unique constraint on that pair, so calling Insert twice stores
        /// two rows.
        /// </summary>
        public void Insert(IDataTransferSession session)
        {
            _log.Trace("Inserting a session");
            if (session == null)
            {
                _log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            // The using blocks nest so that the lock is taken before the connection opens and is
            // released after it is disposed. Every other method repeats this pattern.
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = SqliteConnection.Create(_fileName))
            {
                connection.Open();
                var query = string.Format(@"INSERT INTO {0} (
                    SessionId,
                    WorkingFolder,
                    IsReserved,
                    CreationDate,
                    StorageSlotName,
                    SourceServer,
                    SourceApp,
                    BytesReserved,
                    BytesWritten,
                    IsPaused,
                    IsFinished)
                    VALUES (
                    @SessionId,
                    @WorkingFolder,
                    @IsReserved,
                    @CreationDate,
                    @StorageSlotName,
                    @SourceServer,
                    @SourceApp,
                    @BytesReserved,
                    @BytesWritten,
                    @IsPaused,
                    @IsFinished)", TableNameSessions);
                using (var command = SqliteConnection.Create(query, connection))
                {
                    command.Parameters.Add(SqliteConnection.Create("@SessionId", session.SessionId));
                    command.Parameters.Add(SqliteConnection.Create("@WorkingFolder", session.WorkingFolder));
                    // Booleans are stored as 1 or 0 in INTEGER columns. GetSessions turns them
                    // back by comparing with 1, so any other stored value reads as false.
                    command.Parameters.Add(SqliteConnection.Create("@IsReserved", session.IsReserved ? 1 : 0));
                    command.Parameters.Add(SqliteConnection.Create("@CreationDate", session.CreationDate));
                    command.Parameters.Add(SqliteConnection.Create("@StorageSlotName", session.StorageSlotName));
                    command.Parameters.Add(SqliteConnection.Create("@SourceServer", session.SourceServer));
                    command.Parameters.Add(SqliteConnection.Create("@SourceApp", session.SourceApp));
                    command.Parameters.Add(SqliteConnection.Create("@BytesReserved", session.BytesReserved));
                    command.Parameters.Add(SqliteConnection.Create("@BytesWritten", session.BytesWritten));
                    command.Parameters.Add(SqliteConnection.Create("@IsPaused", session.IsPaused ? 1 : 0));
                    command.Parameters.Add(SqliteConnection.Create("@IsFinished", session.IsFinished ? 1 : 0));
                    command.ExecuteNonQuery();
                }
            }

            _log.Trace("The session has been inserted");
        }

        /// <summary>
        /// Reads every row with no filter or ordering and collects them all into a list before the
        /// lock and connection are released. The caller gets a finished list, which is empty when
        /// the table has no rows.
        /// </summary>
        public IEnumerable<IDataTransferSession> GetSessions()
        {
            _log.Trace("Reading existing sessions");
            var sessions = new List<IDataTransferSession>();
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = SqliteConnection.Create(_fileName))
            {
                connection.Open();
                var query = string.Format("SELECT * FROM {0}", TableNameSessions);
                using (var command = SqliteConnection.Create(query, connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Arguments follow the factory's order, not the column order: IsPaused
                        // comes before IsReserved. SessionId uses a hard cast because its column
                        // is NOT NULL, while the nullable text columns use "as string" so that a
                        // NULL becomes null. Integer columns are cast straight to long, so a NULL
                        // in any of them throws InvalidCastException. Insert always writes 0 or 1
                        // for the three flags.
                        var session = _sessionFactory.Instantiate(
                            (string) reader["SessionId"],
                            reader["WorkingFolder"] as string,
                            (long)reader["IsPaused"] == 1,
                            (long)reader["IsReserved"] == 1,
                            (DateTime)reader["CreationDate"],
                            reader["StorageSlotName"] as string,
                            reader["SourceServer"] as string,
                            reader["SourceApp"] as string,
                            (long)reader["BytesReserved"],
                            (long)reader["BytesWritten"],
                            (long)reader["IsFinished"] == 1);

                        sessions.Add(session);
                    }
                }
            }

            _log.Trace("Existing sessions have been read. Found: {0}", sessions.Count);
            return sessions;
        }

        /// <summary>
        /// Counts the rows that match both the session ID and the source server.
        /// </summary>
        public bool Exists(string sessionId, string sourceServer)
        {
            _log.Trace("Checking whether a session exists: Id {0}; Source Server {1}", sessionId, sourceServer);
            bool exists;
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = SqliteConnection.Create(_fileName))
            {
                connection.Open();
                var query = string.Format("SELECT COUNT(*) FROM {0} WHERE SessionId = @SessionId AND SourceServer = @SourceServer", TableNameSessions);
                using (var command = SqliteConnection.Create(query, connection))
                {
                    command.Parameters.Add(SqliteConnection.Create("@SessionId", sessionId));
                    command.Parameters.Add(SqliteConnection.Create("@SourceServer", sourceServer));
                    // Returns true only when exactly one row matches. No row gives false, and so
                    // do two or more duplicate rows, for example after Insert ran twice for the
                    // same pair.
                    exists = (long) command.ExecuteScalar() == 1;
                }
            }

            _log.Trace("The session has been checked: {0}", exists);
            return exists;
        }

        /// <summary>
        /// There is no null check here, so a null session fails when its properties are read.
        /// </summary>
        public bool Exists(IDataTransferSession session)
        {
            return Exists(session.SessionId, session.SourceServer);
        }

        /// <summary>
        /// Overwrites every column of all rows matching the session's ID and source server. If no
        /// row matches, the statement changes nothing and no error is raised, so Update cannot
        /// stand in for Insert.
        /// </summary>
        public void Update(IDataTransferSession session)
        {
            _log.Trace("Updating a session");
            if (session == null)
            {
                _log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = SqliteConnection.Create(_fileName))
            {
                connection.Open();
                // SessionId and SourceServer are set to the same values they are matched on, so
                // the key pair cannot change through this call.
                var query = string.Format(@"UPDATE {0} SET
                    SessionId = @SessionId,
                    WorkingFolder = @WorkingFolder,
                    IsReserved = @IsReserved,
                    CreationDate = @CreationDate,
                    StorageSlotName = @StorageSlotName,
                    SourceServer = @SourceServer,
                    SourceApp = @SourceApp,
                    BytesReserved = @BytesReserved,
                    BytesWritten = @BytesWritten,
                    IsPaused = @IsPaused,
                    IsFinished = @IsFinished
                    WHERE SessionId = @SessionId AND SourceServer = @SourceServer", TableNameSessions);
                using (var command = SqliteConnection.Create(query, connection))
                {
                    command.Parameters.Add(SqliteConnection.Create("@SessionId", session.SessionId));
                    command.Parameters.Add(SqliteConnection.Create("@WorkingFolder", session.WorkingFolder));
                    command.Parameters.Add(SqliteConnection.Create("@IsReserved", session.IsReserved ? 1 : 0));
                    command.Parameters.Add(SqliteConnection.Create("@CreationDate", session.CreationDate));
                    command.Parameters.Add(SqliteConnection.Create("@StorageSlotName", session.StorageSlotName));
                    command.Parameters.Add(SqliteConnection.Create("@SourceServer", session.SourceServer));
                    command.Parameters.Add(SqliteConnection.Create("@SourceApp", session.SourceApp));
                    command.Parameters.Add(SqliteConnection.Create("@BytesReserved", session.BytesReserved));
                    command.Parameters.Add(SqliteConnection.Create("@BytesWritten", session.BytesWritten));
                    command.Parameters.Add(SqliteConnection.Create("@IsPaused", session.IsPaused ? 1 : 0));
                    command.Parameters.Add(SqliteConnection.Create("@IsFinished", session.IsFinished ? 1 : 0));
                    command.ExecuteNonQuery();
                }
            }

            _log.Trace("The session has been updated");
        }

        /// <summary>
        /// Removes every row that matches the session's ID and source server. Zero matching rows is
        /// not an error; only the logged count shows it.
        /// </summary>
        public void Delete(IDataTransferSession session)
        {
            _log.Trace("Deleting a session");
            if (session == null)
            {
                _log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            int rowsAffected;
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = SqliteConnection.Create(_fileName))
            {
                connection.Open();
                var query = string.Format("DELETE FROM {0} WHERE SessionId = @SessionId AND SourceServer = @SourceServer", TableNameSessions);
                using (var command = SqliteConnection.Create(query, connection))
                {
                    command.Parameters.Add(SqliteConnection.Create("@SessionId", session.SessionId));
                    command.Parameters.Add(SqliteConnection.Create("@SourceServer", session.SourceServer));
                    rowsAffected = command.ExecuteNonQuery();
                }
            }

            _log.Trace("The session has been deleted. Rows affected: {0}", rowsAffected);
        }

        /// <summary>
        /// IF NOT EXISTS makes this repeatable, and an existing table is left as it is, even one
        /// with a different layout.
        /// </summary>
        private void EnsureTableCreated()
        {
            _log.Trace("Making sure the tables exist...");
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = SqliteConnection.Create(_fileName))
            {
                connection.Open();
                // Id is the row key. SessionId and SourceServer are the only NOT NULL columns, and
                // the schema lets the same pair appear on several rows.
                var query = string.Format(@"CREATE TABLE IF NOT EXISTS {0} (
                    Id INTEGER PRIMARY KEY,
                    SessionId TEXT NOT NULL,
                    WorkingFolder TEXT,
                    IsReserved INTEGER,
                    CreationDate DATETIME,
                    StorageSlotName TEXT,
                    SourceServer TEXT NOT NULL,
                    SourceApp TEXT,
                    BytesReserved INTEGER,
                    BytesWritten INTEGER,
                    IsPaused INTEGER,
                    IsFinished INTEGER)", TableNameSessions);
                using (var command = SqliteConnection.Create(query, connection))
                {
                    command.ExecuteNonQuery();
                }
            }

            _log.Trace("...done");
        }
    }
}
