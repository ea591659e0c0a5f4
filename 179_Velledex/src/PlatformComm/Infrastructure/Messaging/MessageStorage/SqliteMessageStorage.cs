/*
 * Persists messages in a SQLite file, split into one header table and two body tables, one for
 * text bodies and one for byte-array bodies, joined on an integer HeaderId with cascading deletes.
 * The constructor takes the file path, by default from a registry setting, creates the directory
 * and schema, and then calls Sync.FinishInitialization. Each of the five public data methods holds
 * a NamedLock built from the file's name and opens its own connection. Each runs its work through
 * TryToPerform, which reruns the work when the error mentions a missing database. Inserts skip ids
 * already stored, deletes rely on foreign_keys = ON to remove bodies, and status updates and
 * message reads inline the ids as an IN list built by EnumerableToString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public sealed class SqliteMessageStorage : DisposableResourceBase, IBatchMessageStorage
    {
        #region Private constants

        /// <summary>
        /// This is the attempt limit for every operation routed through TryToPerform, which
        /// includes inserts, updates and deletes as well as reads.
        /// </summary>
        private const int NumberOfReadRetries = 3;
        private const string HeadersTableName = "tblHeaders";
        /// <summary>
        /// Text bodies and byte-array bodies live in separate tables. InsertMessage picks the table
        /// by whether Body is a byte[], and GetMessages joins both tables back onto the header.
        /// </summary>
        private const string BodyStringsTableName = "tblBodyStrings";
        private const string BodyBlobsTableName = "tblBodyBlobs";

        #endregion

        #region Private fields

        private readonly ILog _log = LogManager.Logger;
        
        #endregion

        /// <summary>
        ///     The full path to the message storage file
        /// </summary>
        public static string MessageStorageDbFile
        {
            // The value is read from the registry on every access, including each use of the
            // parameterless constructor; nothing is cached.
            get
            {
                string path;
                using (var sett = new RegistrySettings(RegistrySettings.RootPath, false))
                {
                    path = sett.ReadValue<string>("00169CE1-2841-0777-AEDC-CBC70800783D", "MessageStorageDbFile");
                }
                return path.ExpandEnvironmentVariables();
            }
        }
        
        #region Public constructors
        
        /// <summary>
        ///     Creates and initializes an instance of <see cref="SqliteMessageStorage" />
        /// </summary>
        public SqliteMessageStorage()
            : this(MessageStorageDbFile)
        {
        }
        
        /// <summary>
        ///     Creates and initializes an instance of <see cref="SqliteMessageStorage" />
        /// </summary>
        /// <param name="fileName">The file name which contains message data</param>
        public SqliteMessageStorage(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                _log.Error("The file name is empty");
                throw new ArgumentException("The file name cannot be empty", "fileName");
            }

            _fileName = fileName;

            // The parent directory is created on demand so SQLite can create the file there.
            // Directory.CreateDirectory also creates any missing intermediate directories.
            var directory = Path.GetDirectoryName(_fileName);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // The schema is created before Sync.FinishInitialization is called. Every statement
            // uses IF NOT EXISTS, so opening an existing file keeps its data.
            CreateTables();
            Sync.FinishInitialization();
        }
        
        #endregion

        #region Public methods

        /// <summary>
        ///     Gets a series of message headers
        /// </summary>
        /// <returns>A series of message headers</returns>
        public IEnumerable<MessageHeader> GetHeaders()
        {
            // Returns a fully built list that is read while the lock and connection are held, so
            // enumerating the result later does not touch the database.
            return TryToPerform(
                () =>
                {
                    var resultHeaders = new List<MessageHeader>();

                    // The using statements unwind in reverse, so the lock is taken before the
                    // connection opens and released after it is disposed. The whole read therefore
                    // runs under the lock.
                    using (NamedLock.Create(Path.GetFileName(_fileName)))
                    using (var connection = SqliteConnection.Create(_fileName))
                    {
                        connection.Open();

                        // Every header is returned whatever its Status. ReadHeader maps columns by
                        // name, so the column order of SELECT * does not matter.
                        string sql = string.Format(
                            "SELECT * FROM {0} ",
                            HeadersTableName);

                        using (var command = SqliteConnection.Create(sql, connection))
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                resultHeaders.Add(ReadHeader(reader));
                            }
                        }
                    }

                    return resultHeaders;
                });
        }

        #endregion

        #region IBatchMessageStorage Members

        /// <summary>
        ///     Inserts unique messages
        /// </summary>
        /// <param name="messages">The messages to insert</param>
        public void InsertIfNotExist(IEnumerable<IMessage> messages)
        {
            Action action = () =>
            {
                using (NamedLock.Create(Path.GetFileName(_fileName)))
                {
                    // The sequence is materialized once, so the id pass and the insert pass see
                    // the same message objects. A List is used as it is rather than copied, which
                    // means ids assigned below are written onto the caller's own messages.
                    List<IMessage> list = messages as List<IMessage> ?? messages.ToList();
                    foreach (IMessage item in list)
                    {
                        // Messages without an id get one before any SQL runs, because the Id
                        // column is NOT NULL UNIQUE and the duplicate check below keys on it.
                        if (string.IsNullOrEmpty(item.Header.Id))
                        {
                            item.Header.EnsureIdExist();
                        }
                    }
                    int insertedItems = 0;
                    using (var connection = SqliteConnection.Create(_fileName))
                    {
                        connection.Open();

                        // In SQLite, foreign key enforcement is a per-connection setting, so it is
                        // switched on for each new connection before any rows are written.
                        using (var command = SqliteConnection.Create("PRAGMA foreign_keys = ON", connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        // BEGIN and END wrap every insert in one transaction, so the batch commits
                        // once. If any insert throws, END is never reached and nothing from this
                        // attempt is committed.
                        using (var command = SqliteConnection.Create("BEGIN", connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        // Each message is checked before it is inserted. An id already stored is
                        // skipped instead of hitting the UNIQUE violation, and so is an id
                        // repeated earlier in the same batch, because this connection sees its own
                        // uncommitted inserts.
                        var sql = string.Format("SELECT COUNT(*) FROM {0} WHERE Id = @Id", HeadersTableName);
                        foreach (var item in list)
                        {
                            using (var command = SqliteConnection.Create(sql, connection))
                            {
                                command.Parameters.Add(SqliteConnection.Create("@Id", item.Header.Id));

                                // The cast to long is needed because SQLite returns COUNT(*) as a
                                // 64-bit integer.
                                var rowCount = (long)command.ExecuteScalar();
                                if (rowCount > 0)
                                {
                                    continue;
                                }
                            }

                            InsertMessage(connection, item);
                            // Only new rows are counted. For example, a batch of 5 in which 2 ids
                            // already exist logs "3/5".
                            insertedItems++;
                        }

                        // END is SQLite's synonym for COMMIT.
                        using (var command = SqliteConnection.Create("END", connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    _log.Trace("{0}/{1} message(s) has been inserted", insertedItems, list.Count);
                }
            };

            // A retry reruns the whole action from the start, including id assignment and the
            // duplicate check, so a rerun never stores the same id twice.
            TryToPerform(action);
        }

        /// <summary>
        ///     Updates the message status to the specified one
        /// </summary>
        /// <param name="messageIds">The unique identifiers of messages which status will be changed</param>
        /// <param name="status">The new message status</param>
        public void UpdateMessagesStatus(IEnumerable<string> messageIds, MessageStatus status)
        {
            // A null argument is rejected before the retry loop, so it fails at once without being
            // logged.
            if (messageIds == null)
            {
                throw new ArgumentNullException("messageIds");
            }

            Action action = () =>
            {
                using (NamedLock.Create(Path.GetFileName(_fileName)))
                using (var connection = SqliteConnection.Create(_fileName))
                {
                    connection.Open();

                    // The ids are inlined as quoted literals by EnumerableToString; only Status is
                    // a bound parameter. Ids that are not stored simply match no row, and nothing
                    // reports how many rows changed.
                    string sql = string.Format(
                        "UPDATE {0} SET Status = @Status WHERE Id IN ({1})",
                        HeadersTableName, EnumerableToString(messageIds));
                    using (var command = SqliteConnection.Create(sql, connection))
                    {
                        // The status is stored as the enum's integer value, which matches how
                        // InsertMessage writes it and how ReadHeader casts it back.
                        command.Parameters.Add(SqliteConnection.Create("@Status", (int)status));
                        command.ExecuteNonQuery();
                    }
                }
            };

            TryToPerform(action);
        }

        /// <summary>
        ///     Deletes a series of message headers
        /// </summary>
        /// <param name="messageIds">The unique identifiers of messages which will be deleted</param>
        /// <returns>A series of deleted messages unique identifiers</returns>
        public IEnumerable<string> Delete(IEnumerable<string> messageIds)
        {
            // messageIds is not checked up front. A null sequence fails inside the action, and
            // because the message lacks the missing-database text, the exception propagates
            // without a retry.
            Func<IEnumerable<string>> func = () =>
            {
                var deleted = new List<string>();
                using (NamedLock.Create(Path.GetFileName(_fileName)))
                using (var connection = SqliteConnection.Create(_fileName))
                {
                    connection.Open();

                    // Foreign keys must be on so that ON DELETE CASCADE also removes the matching
                    // rows in both body tables when a header is deleted.
                    using (var command = SqliteConnection.Create("PRAGMA foreign_keys = ON", connection))
                    {
                        command.ExecuteNonQuery();
                    }

                    // Each id is deleted by its own statement with no surrounding transaction, so
                    // each delete commits on its own. A failure partway through leaves the earlier
                    // deletions in place.
                    foreach (string headerId in messageIds)
                    {
                        string sql = string.Format(
                            "DELETE FROM {0} WHERE Id = @Id",
                            HeadersTableName);

                        using (var command = SqliteConnection.Create(sql, connection))
                        {
                            command.Parameters.Add(SqliteConnection.Create("@Id", headerId));

                            var rowsAffected = command.ExecuteNonQuery();
                            // An id that is not found, for example one already deleted, is only
                            // logged. The returned list therefore holds just the ids that were
                            // actually removed.
                            if (rowsAffected == 0)
                            {
                                _log.Trace("Message {0} has not been deleted", headerId);
                            }
                            else
                            {
                                _log.Trace("Message {0} has been deleted", headerId);
                                deleted.Add(headerId);
                            }
                        }
                    }
                }

                return deleted;
            };

            return TryToPerform(func);
        }

        /// <summary>
        ///     Gets a series of messages by their unique identifiers
        /// </summary>
        /// <param name="messageIds">The unique identifiers of messages which will be retrieved</param>
        /// <returns>A series of messages</returns>
        public IEnumerable<IMessage> GetMessages(IEnumerable<string> messageIds)
        {
            // This null check runs outside the retry loop and logs before throwing.
            if (messageIds == null)
            {
                _log.Error("The messageIds is null");
                throw new ArgumentNullException("messageIds");
            }

            Func<IEnumerable<IMessage>> func = () =>
            {
                var resultMessages = new List<IMessage>();

                using (NamedLock.Create(Path.GetFileName(_fileName)))
                using (var connection = SqliteConnection.Create(_fileName))
                {
                    connection.Open();

                    // The LEFT OUTER JOINs keep a header even when it has no body row.
                    // InsertMessage writes exactly one body row per header, so each header yields
                    // a single row. There is no ORDER BY, so results need not follow the order of
                    // messageIds, and ids that are not stored are simply absent.
                    string sql = string.Format(
                        @"SELECT h.*, s.Body AS BodyString, b.Body AS BodyBlob
                            FROM {0} h
                            LEFT OUTER JOIN {1} s ON h.HeaderId = s.HeaderId
                            LEFT OUTER JOIN {2} b ON h.HeaderId = b.HeaderId
                            WHERE h.Id IN ({3})",
                            HeadersTableName,
                            BodyStringsTableName,
                            BodyBlobsTableName,
                            EnumerableToString(messageIds));

                    using (var command = SqliteConnection.Create(sql, connection))
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            resultMessages.Add(ReadMessage(reader));
                        }
                    }
                }

                return resultMessages;
            };

            return TryToPerform(func);
        }
        #endregion
        
        #region DisposableResourceBase Members

        /// <summary>
        ///     Release unmanaged resources and perform other cleanup operations before the <see cref="SqliteMessageStorage" />
        ///     is reclaimed by garbage collection
        /// </summary>
        protected override void HandleDisposing()
        {
            // Nothing to dispose
        }
        
        #endregion

        #region Private fields

        /// <summary>
        /// Every connection opens this path. The lock name comes from its file-name part only, so
        /// two stores with the same file name in different directories use the same lock name.
        /// </summary>
        private readonly string _fileName;

        #endregion

        /// <summary>
        /// Creates the three tables and their indexes on one connection, under the same named lock
        /// the data methods use. It is idempotent, so constructing over an existing file changes
        /// nothing.
        /// </summary>
        private void CreateTables()
        {
            _log.Trace("Making sure the tables exist...");

            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = SqliteConnection.Create(_fileName))
            {
                connection.Open();

                using (var command = SqliteConnection.Create("PRAGMA foreign_keys = ON", connection))
                {
                    command.ExecuteNonQuery();
                }

                // HeaderId INTEGER PRIMARY KEY becomes an alias of SQLite's rowid, which
                // InsertMessage relies on when it reads the new key back through
                // last_insert_rowid(). Id is the caller-facing string key that every public method
                // matches on.
                string sql = string.Format(
                    @"CREATE TABLE IF NOT EXISTS {0} (
                    HeaderId INTEGER PRIMARY KEY,
                    Id TEXT NOT NULL UNIQUE,
                    CorrelationId TEXT,
                    Type INT NOT NULL,
                    Status INT NOT NULL,
                    Task TEXT,
                    DstAddrSrv TEXT,
                    DstAddrApp TEXT,
                    SrcAddrSrv TEXT,
                    SrcAddrApp TEXT,
                    ClbAddrSrv TEXT,
                    ClbAddrApp TEXT,
                    HasException INT,
                    ExceptionTypeName TEXT,
                    DeliveryType INT NOT NULL,
                    DeliveryTimeout INT NOT NULL,
                    ConnectionType INT NOT NULL,
                    VerificationType INT NOT NULL,
                    EncryptionType INT NOT NULL,
                    Size INT NOT NULL)",
                    HeadersTableName);

                using (var command = SqliteConnection.Create(sql, connection))
                {
                    command.ExecuteNonQuery();
                }

                sql = string.Format(
                    "CREATE INDEX IF NOT EXISTS idx{0}DstAddrSrv ON {0} (DstAddrSrv)",
                    HeadersTableName);

                using (var command = SqliteConnection.Create(sql, connection))
                {
                    command.ExecuteNonQuery();
                }

                // Body rows are tied to their header only through HeaderId. ON DELETE CASCADE
                // removes them when the header row goes, provided foreign_keys is on for that
                // connection.
                sql = string.Format(
                    @"CREATE TABLE IF NOT EXISTS {0} (
                    BodyId INT PRIMARY KEY,
                    HeaderId INTEGER REFERENCES {1}(HeaderId) ON DELETE CASCADE,
                    Body TEXT NOT NULL)",
                    BodyStringsTableName,
                    HeadersTableName);

                using (var command = SqliteConnection.Create(sql, connection))
                {
                    command.ExecuteNonQuery();
                }

                sql = string.Format(
                    "CREATE INDEX IF NOT EXISTS idx{0}HeaderId ON {0} (HeaderId)",
                    BodyStringsTableName);

                using (var command = SqliteConnection.Create(sql, connection))
                {
                    command.ExecuteNonQuery();
                }

                sql = string.Format(
                    @"CREATE TABLE IF NOT EXISTS {0} (
                    BodyId INT PRIMARY KEY,
                    HeaderId INTEGER REFERENCES {1}(HeaderId) ON DELETE CASCADE,
                    Body BLOB NOT NULL)",
                    BodyBlobsTableName,
                    HeadersTableName);

                using (var command = SqliteConnection.Create(sql, connection))
                {
                    command.ExecuteNonQuery();
                }

                sql = string.Format(
                    "CREATE INDEX IF NOT EXISTS idx{0}HeaderId ON {0} (HeaderId)",
                    BodyBlobsTableName);

                using (var command = SqliteConnection.Create(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }

            _log.Trace("...done");
        }
        
        #region Private methods

        /// <summary>
        /// Runs func up to NumberOfReadRetries (3) times and retries only when
        /// ex.Message.Has("missing database") holds; any other exception is rethrown unchanged on
        /// the spot. For example, two such failures followed by a success return the third result.
        /// Three such failures end in an InvalidOperationException that does not carry the last
        /// caught exception.
        /// </summary>
        private TResult TryToPerform<TResult>(Func<TResult> func)
        {
            int iteration;
            for (iteration = 0; iteration < NumberOfReadRetries; iteration++)
            {
                try
                {
                    return func.Invoke();
                }
                catch (Exception ex)
                {
                    // The retry test looks only at the exception text, not its type, so any
                    // exception whose message contains this phrase is retried.
                    if (ex.Message.Has("missing database"))
                    {
                        // The database may be recreated right after it's accessed, 
                        // hence retry the read operation
                        _log.Warn("An exception is caught while trying to execute a function on iteration {0}: {1}", iteration, ex);
                        continue;
                    }
                    throw;
                }
            }

            _log.Error("Failed to execute the function in the fixed number of iterations");
            throw new InvalidOperationException("Failed to execute the function in the fixed number of iterations");
        }

        /// <summary>
        /// Applies the same retry rule as the generic overload, for work that returns nothing. A
        /// retried action reruns from its beginning, so it has to cope with any effects left by the
        /// failed attempt.
        /// </summary>
        private void TryToPerform(Action action)
        {
            for (int iteration = 0; iteration < NumberOfReadRetries; iteration++)
            {
                try
                {
                    action.Invoke();
                    return;
                }
                catch (Exception ex)
                {
                    if (ex.Message.Has("missing database"))
                    {
                        // The database may be recreated right after it's accessed, 
                        // hence retry the read operation
                        _log.Warn("An exception is caught while trying to perform an action on iteration {0}: {1}", iteration, ex);
                        continue;
                    }
                    throw;
                }
            }

            _log.Warn("Failed to perform the action in the fixed number of iterations");
            throw new InvalidOperationException("Failed to perform the action in the fixed number of iterations");
        }

        /// <summary>
        /// Writes the header row and then its body row into one of the two body tables. It runs on
        /// the caller's connection, so both writes fall inside the caller's BEGIN/END transaction.
        /// </summary>
        private static void InsertMessage(DbConnection conn, IMessage message)
        {
            var commandText = string.Format(
                @"INSERT INTO {0} (
                Id,
                CorrelationId,
                Type,
                Status,
                Task,
                DstAddrSrv,
                DstAddrApp,
                SrcAddrSrv,
                SrcAddrApp,
                ClbAddrSrv,
                ClbAddrApp,
                HasException,
                ExceptionTypeName,
                DeliveryType,
                DeliveryTimeout,
                ConnectionType,
                VerificationType,
                EncryptionType,
                Size)
                VALUES ("
                       + @"
                @Id,
                @CorrelationId,
                @Type,
                @Status,
                @Task,
                @DstAddrSrv,
                @DstAddrApp,
                @SrcAddrSrv,
                @SrcAddrApp,
                @ClbAddrSrv,
                @ClbAddrApp,
                @HasException,
                @ExceptionTypeName,
                @DeliveryType,
                @DeliveryTimeout,
                @ConnectionType,
                @VerificationType,
                @EncryptionType,
                @Size)",
                HeadersTableName);

            using (var command = SqliteConnection.Create(commandText, conn))
            {
                command.Parameters.Add(SqliteConnection.Create("@Id", message.Header.Id));
                command.Parameters.Add(SqliteConnection.Create("@CorrelationId", message.Header.CorrelationId));
                command.Parameters.Add(SqliteConnection.Create("@Type", (int)message.Header.Type));
                command.Parameters.Add(SqliteConnection.Create("@Status", (int)message.Header.Status));
                command.Parameters.Add(SqliteConnection.Create("@Task", message.Header.Task));
                // A null address is stored as NULL in both of its columns. ReadHeader copies those
                // values back into the header's existing address objects.
                command.Parameters.Add(SqliteConnection.Create("@DstAddrSrv", message.Header.DestinationAddress != null ? message.Header.DestinationAddress.Server : null));
                command.Parameters.Add(SqliteConnection.Create("@DstAddrApp", message.Header.DestinationAddress != null ? message.Header.DestinationAddress.Application : null));
                command.Parameters.Add(SqliteConnection.Create("@SrcAddrSrv", message.Header.SourceAddress != null ? message.Header.SourceAddress.Server : null));
                command.Parameters.Add(SqliteConnection.Create("@SrcAddrApp", message.Header.SourceAddress != null ? message.Header.SourceAddress.Application : null));
                command.Parameters.Add(SqliteConnection.Create("@ClbAddrSrv", message.Header.CallbackAddress != null ? message.Header.CallbackAddress.Server : null));
                command.Parameters.Add(SqliteConnection.Create("@ClbAddrApp", message.Header.CallbackAddress != null ? message.Header.CallbackAddress.Application : null));
                // The flag is stored as 1 or 0. ReadMessage treats only 1 as true and reads NULL
                // as 0.
                command.Parameters.Add(SqliteConnection.Create("@HasException", message.HasException ? 1 : 0));
                command.Parameters.Add(SqliteConnection.Create("@ExceptionTypeName", message.ExceptionTypeName));
                command.Parameters.Add(SqliteConnection.Create("@DeliveryType", (int)message.Header.DeliveryType));
                command.Parameters.Add(SqliteConnection.Create("@DeliveryTimeout", message.Header.MessageDeliveryTimeout));
                command.Parameters.Add(SqliteConnection.Create("@ConnectionType", (int)message.Header.ConnectionType));
                command.Parameters.Add(SqliteConnection.Create("@VerificationType", (int)message.Header.VerificationType));
                command.Parameters.Add(SqliteConnection.Create("@EncryptionType", (int)message.Header.EncryptionType));
                command.Parameters.Add(SqliteConnection.Create("@Size", message.Header.Size));

                command.ExecuteNonQuery();
            }

            // Because HeaderId aliases rowid, this reads back the key just assigned.
            // last_insert_rowid() is tracked per connection, so inserts made on other connections
            // do not affect it.
            var getHeaderIdSql = string.Format(
                "SELECT HeaderId FROM {0} WHERE rowid = last_insert_rowid()",
                HeadersTableName);

            long headerId;
            using (var command = SqliteConnection.Create(getHeaderIdSql, conn))
            {
                headerId = (long)command.ExecuteScalar();
            }

            // Only a byte[] goes to the blob table; any other Body value is routed to the text
            // table.
            var bodiesTable = message.Body is byte[] ? BodyBlobsTableName : BodyStringsTableName;
            var bodySql = string.Format(
                "INSERT INTO {0} (HeaderId, Body) VALUES (@HeaderId, @Body)",
                bodiesTable);

            using (var command = SqliteConnection.Create(bodySql, conn))
            {
                command.Parameters.Add(SqliteConnection.Create("@HeaderId", headerId));
                command.Parameters.Add(SqliteConnection.Create("@Body", message.Body));

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Expects a row from the joined query in GetMessages, which carries the BodyString and
        /// BodyBlob aliases as well as the header columns.
        /// </summary>
        private static Message ReadMessage(IDataRecord reader)
        {
            MessageHeader messageHeader = ReadHeader(reader);
            // The (int) cast unboxes, so it works only if the reader returns this column as Int32.
            // A NULL column is treated as having no exception.
            int hasException = reader["HasException"] is DBNull ? 0 : (int)reader["HasException"];
            string exceptionTypeName = reader["ExceptionTypeName"] is DBNull ? null : (string)reader["ExceptionTypeName"];

            var message = new Message
            {
                Header = messageHeader,
                HasException = hasException == 1,
                ExceptionTypeName = exceptionTypeName,
            };

            // A blob is used when one is present. Otherwise BodyString is used, which is DBNull
            // when neither body table has a row, so Body can end up as DBNull rather than null.
            if (!(reader["BodyBlob"] is DBNull))
            {
                message.Body = reader["BodyBlob"];
            }
            else
            {
                message.Body = reader["BodyString"];
            }

            return message;
        }

        /// <summary>
        /// Maps one row by column name, so the same code serves both the SELECT * in GetHeaders and
        /// the joined query in GetMessages.
        /// </summary>
        private static MessageHeader ReadHeader(IDataRecord reader)
        {
            // Id is declared NOT NULL, so unlike most of the text columns it needs no DBNull
            // check.
            var id = (string)reader["Id"];
            var correlationId = reader["CorrelationId"] is DBNull ? null : (string)reader["CorrelationId"];
            // Enum columns are unboxed as int and then cast, so a stored value outside the enum
            // still converts without error.
            var messageType = (MessageType)(int)reader["Type"];
            var messageStatus = (MessageStatus)(int)reader["Status"];
            var task = reader["Task"] is DBNull ? null : (string)reader["Task"];
            var dstAddrSrv = reader["DstAddrSrv"] is DBNull ? null : (string)reader["DstAddrSrv"];
            var dstAddrApp = reader["DstAddrApp"] is DBNull ? null : (string)reader["DstAddrApp"];
            var srcAddrSrv = reader["SrcAddrSrv"] is DBNull ? null : (string)reader["SrcAddrSrv"];
            var srcAddrApp = reader["SrcAddrApp"] is DBNull ? null : (string)reader["SrcAddrApp"];
            var clbAddrSrv = reader["ClbAddrSrv"] is DBNull ? null : (string)reader["ClbAddrSrv"];
            var clbAddrApp = reader["ClbAddrApp"] is DBNull ? null : (string)reader["ClbAddrApp"];
            var deliveryType = (MessageDeliveryType)(int)reader["DeliveryType"];
            var deliveryTimeout = (int)reader["DeliveryTimeout"];
            var connectionType = (MessageDeliveryConnectionType)(int)reader["ConnectionType"];
            var verificationType = (MessageDeliveryVerificationType)(int)reader["VerificationType"];
            var encryptionType = (MessageDeliveryEncryptionType)(int)reader["EncryptionType"];
            var size = (int)reader["Size"];

            // The nested address initializers assign Server and Application on objects the header
            // already holds; they do not create new ones. MessageHeader must therefore supply
            // non-null address objects itself.
            var messageHeader = new MessageHeader
            {
                Id = id,
                Type = messageType,
                Status = messageStatus,
                Task = task,
                DestinationAddress =
                {
                    Server = dstAddrSrv,
                    Application = dstAddrApp
                },
                SourceAddress =
                {
                    Server = srcAddrSrv,
                    Application = srcAddrApp
                },
                CallbackAddress =
                {
                    Server = clbAddrSrv,
                    Application = clbAddrApp
                },
                DeliveryType = deliveryType,
                MessageDeliveryTimeout = deliveryTimeout,
                ConnectionType = connectionType,
                VerificationType = verificationType,
                EncryptionType = encryptionType,
                Size = size
            };
            
            // CorrelationId is assigned only when a value was stored; otherwise it keeps whatever
            // default MessageHeader gives it.
            if (correlationId != null)
            {
                messageHeader.CorrelationId = correlationId;
            }

            return messageHeader;
        }

        /// <summary>
        /// Builds the inside of an IN (...) list. Each item is wrapped in single quotes with any
        /// embedded quote doubled, and a null item becomes ''. For example, the ids a and o'k
        /// produce '&lt;NOTHING&gt;', 'a', 'o''k'.
        /// </summary>
        private static string EnumerableToString(IEnumerable<string> input)
        {
            // Keep the list non-empty by adding '<NOTHING>' to it
            var sbSqlEx = new StringBuilder("'<NOTHING>', ");
            foreach (var item in input)
            {
                sbSqlEx.AppendFormat("'{0}', ", (item ?? string.Empty).Replace("'", "''"));
            }

            // Removes the trailing ", " left after the last entry. The sentinel guarantees that at
            // least one entry, and so one separator, is always present.
            sbSqlEx.Remove(sbSqlEx.Length - 2, 2);

            return sbSqlEx.ToString();
        }

        #endregion
    }
}
