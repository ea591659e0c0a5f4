/*
 * Stores messages in a local SQLite file. Each message becomes a header row plus one body row,
 * kept in either a text table or a blob table, and is read back by joining them. The constructor
 * opens one long-lived connection, creates or migrates the schema, and prepares reusable commands
 * whose parameter values are overwritten on each call. Every public data operation runs as a
 * delegate through TryToPerform. TryToPerform serializes access with one lock and, after a
 * failure, rebuilds the connection, tables and commands before retrying. Inserts, status changes
 * and deletions queue change notifications to the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
  /// <summary>
  /// Holds a single open connection and a set of prepared commands shared by all operations.
  /// _syncObject guards both, and the retry helpers may replace all of them between attempts.
  /// </summary>
  public class FastSqliteMessageStorage: DisposableResourceBase, IMessageStorage
  {
    #region Constants

    /// <summary>
    /// Attempt count for both TryToPerform overloads, used for writes as well as reads. The third
    /// failure raises InvalidOperationException.
    /// </summary>
    private const int   NumberOfReadRetries = 3;
    /// <summary>
    /// These names are formatted straight into SQL text, so they must stay valid bare identifiers.
    /// Both body tables reference the headers table by HeaderId.
    /// </summary>
    private const string HeadersTableName = "tblHeaders";
    private const string BodyStringsTableName = "tblBodyStrings";
    private const string BodyBlobsTableName = "tblBodyBlobs";

    #endregion

    #region Fields

    private readonly ILog _log = LogManager.Logger;

    private readonly string _fileName;
    /// <summary>
    /// Shared lock for the connection and all commands. The retry helpers take it both to run the
    /// operation and to rebuild the connection.
    /// </summary>
    private readonly object _syncObject = new object();
    /// <summary>
    /// Schema version of the file as found on open. ReadHeader consults it to decide whether an
    /// OrderId column can be read, and it ends as Release1_1 once the constructor finishes.
    /// </summary>
    private readonly DbVersion _dbVersion;

    /// <summary>
    /// Replaced as a whole on reconnect. CreateConnection refuses to run while this is non-null, so
    /// CloseConnection must clear it first.
    /// </summary>
    private DbConnection _connection;
    /// <summary>
    /// Each prepared command is bound to _connection and rebuilt by CreateCommands after every
    /// reconnect. Callers only overwrite parameter values.
    /// </summary>
    private DbCommand _cmdBegin;
    private DbCommand _cmdEnd;
    private DbCommand _cmdFindMessage;
    private DbCommand _cmdInsertHeader;
    private DbCommand _cmdLastInsertRowId;
    private DbCommand _cmdInsertBodyBlobs;
    private DbCommand _cmdInsertBodyStrings;
    private DbCommand _cmdUpdateStatus;
    private DbCommand _cmdDelete;
    private DbCommand _cmdSelectMessages;
    private DbCommand _cmdSelectHeaders;

    #endregion

    #region Event Implementation

    /// <summary>
    /// Raised on a thread-pool thread after the change and carries the affected message Id. It is
    /// not raised when the operation changed nothing.
    /// </summary>
    public event EventHandler<MessageIdsEventArgs> MessagesInserted;
    public event EventHandler<MessageIdsEventArgs> MessagesStatusUpdated;
    public event EventHandler<MessageIdsEventArgs> MessagesDeleted;

    #endregion

    #region Locals

    /// <summary>
    /// Reads the file path from registry settings under a fixed key and value name, then expands
    /// environment variables in it. The parameterless constructor uses this as its file name.
    /// </summary>
    public static string MessageStorageDbFile
    {
      get
      {
        string storage;
        using( var settings = new RegistrySettings( RegistrySettings.RootPath, false ) )
        {
          storage = settings.ReadValue<string>( "00169CE1-2841-0777-AEDC-CBC70800783D", "MessageStorageDbFile" );
        }

        return storage.ExpandEnvironmentVariables();
      }
    }

    #endregion

    #region Constructors

    public FastSqliteMessageStorage(): this( MessageStorageDbFile )
    {
    }

    /// <summary>
    /// Opens or creates the database at fileName. An existing file gets its commands before
    /// DetermineDbVersion, because that probe runs the select-all-headers command. A Release1_0
    /// file is then rebuilt by UpdateDatabase, while a new file gets its tables first and then its
    /// commands.
    /// </summary>
    public FastSqliteMessageStorage( string fileName )
    {
      // Null or empty names are rejected before any file system access.
      if( string.IsNullOrEmpty( fileName ) )
      {
        _log.Error( "The file name is empty" );
        throw new ArgumentException( "The file name cannot be empty", "fileName" );
      }
      _fileName = fileName;
      
      // The parent directory is created so the database file can be created inside it when the
      // connection opens.
      var dir = Path.GetDirectoryName( _fileName );
      if( !Directory.Exists( dir ) )
      {
        Directory.CreateDirectory( dir );
      }

      // Existence is checked before CreateConnection, because opening the connection can create an
      // empty file and hide whether one existed.
      var dbFileFound = File.Exists( _fileName );

      CreateConnection();

      if( dbFileFound )
      {
        CreateCommands();
        // _dbVersion stays Release1_0 during UpdateDatabase. As a result, ReadHeader skips the
        // absent OrderId column and reads every copied message with order 0.
        _dbVersion = DetermineDbVersion();
        if( DbVersion.Release1_0 == _dbVersion )
        {
          UpdateDatabase();
        }
      }
      else
      {
        CreateTables();
        CreateCommands();
      }

      // Every path reaching this point has the current schema: found, freshly created or migrated.
      _dbVersion = DbVersion.Release1_1;

      //consider instance created
      Sync.FinishInitialization();
    }

    #endregion

    #region IMessageStoage Implementation

    /// <summary>
    /// Stores one message unless a header with the same Id already exists; in that case it returns
    /// silently without raising MessagesInserted. Because a failed attempt reruns the whole action,
    /// this check also keeps a retry from storing a message a second time.
    /// </summary>
    public void Insert( IMessage message, bool raiseEvent = true )
    {
      
      Action action = () =>
                      {
                        //set new id if it was not set 
                        message.Header.EnsureIdExist();

                        // Check that message does not exist.
                        _cmdFindMessage.Parameters[ "@Id" ].Value = message.Header.Id;
                        var count = (long) _cmdFindMessage.ExecuteScalar();
                        if( count > 0 )
                        {
                          return;
                        }

                        _cmdInsertHeader.Parameters[ "@Id" ].Value = message.Header.Id;
                        _cmdInsertHeader.Parameters[ "@CorrelationId" ].Value = message.Header.CorrelationId;
                        _cmdInsertHeader.Parameters[ "@OrderId" ].Value = message.Header.OrderId;
                        // Enums are stored as their integer values and cast back in ReadHeader.
                        // Renumbering an enum would misread rows already stored.
                        _cmdInsertHeader.Parameters[ "@Type" ].Value = (int) message.Header.Type;
                        _cmdInsertHeader.Parameters[ "@Status" ].Value = (int) message.Header.Status;
                        _cmdInsertHeader.Parameters[ "@Task" ].Value = message.Header.Task;
                        // Address parts become NULL when the header has no destination address.
                        // ReadHeader maps NULL back to null via ExtractData.
                        _cmdInsertHeader.Parameters[ "@DstAddrSrv" ].Value = message.Header.DestinationAddress == null
                                                                               ? null
                                                                               : message.Header.DestinationAddress
                                                                                        .Server;
                        _cmdInsertHeader.Parameters[ "@DstAddrApp" ].Value = message.Header.DestinationAddress == null
                                                                               ? null
                                                                               : message.Header.DestinationAddress
                                                                                        .Application;


                        _cmdInsertHeader.Parameters[ "@SrcAddrSrv" ].Value = message.Header.DestinationAddress == null
                                                                               ? null
                                                                               : message.Header.SourceAddress.Server;
                        _cmdInsertHeader.Parameters[ "@SrcAddrApp" ].Value = message.Header.DestinationAddress == null
                                                                               ? null
                                                                               : message.Header.SourceAddress
                                                                                        .Application;
                        _cmdInsertHeader.Parameters[ "@ClbAddrSrv" ].Value = message.Header.DestinationAddress == null
                                                                               ? null
                                                                               : message.Header.CallbackAddress.Server;
                        _cmdInsertHeader.Parameters[ "@ClbAddrApp" ].Value = message.Header.DestinationAddress == null
                                                                               ? null
                                                                               : message.Header.CallbackAddress
                                                                                        .Application;
                        // Stored as 1 or 0, and ReadMessage treats only 1 as true.
                        _cmdInsertHeader.Parameters[ "@HasException" ].Value = message.HasException ? 1 : 0;
                        _cmdInsertHeader.Parameters[ "@ExceptionTypeName" ].Value = message.ExceptionTypeName;
                        _cmdInsertHeader.Parameters[ "@DeliveryType" ].Value = (int) message.Header.DeliveryType;
                        _cmdInsertHeader.Parameters[ "@DeliveryTimeout" ].Value = message.Header.MessageDeliveryTimeout;
                        _cmdInsertHeader.Parameters[ "@ConnectionType" ].Value =
                          (int) message.Header.ConnectionType;
                        _cmdInsertHeader.Parameters[ "@VerificationType" ].Value =
                          (int) message.Header.VerificationType;
                        _cmdInsertHeader.Parameters[ "@EncryptionType" ].Value =
                          (int) message.Header.EncryptionType;
                        _cmdInsertHeader.Parameters[ "@Size" ].Value = message.Header.Size;

                        // BEGIN runs only after all parameters are filled, so a failure while
                        // filling them leaves no transaction open.
                        _cmdBegin.ExecuteNonQuery();

                        _cmdInsertHeader.ExecuteNonQuery();

                        // HeaderId is the INTEGER PRIMARY KEY and so the rowid of the header just
                        // inserted. The body row uses it to link back to its header.
                        var headerId = (long) _cmdLastInsertRowId.ExecuteScalar();

                        // A byte[] body goes to the blob table, and any other body is bound as the
                        // string-table value. For example, a 10-byte array lands in tblBodyBlobs,
                        // while a string lands in tblBodyStrings.
                        var cmd = message.Body is byte[] ? _cmdInsertBodyBlobs : _cmdInsertBodyStrings;
                        cmd.Parameters[ "@HeaderId" ].Value = headerId;
                        cmd.Parameters[ "@Body" ].Value = message.Body;

                        cmd.ExecuteNonQuery();

                        // END commits header and body together, so a join sees both rows or
                        // neither.
                        _cmdEnd.ExecuteNonQuery();

                        // The event is queued while the lock is held, but its handlers run later
                        // on the thread pool, outside the lock.
                        if( raiseEvent )
                        {
                          OnMessagesInserted( new MessageIdsEventArgs( message.Header.Id ) );
                        }
                      };

      TryToPerform( action );
    }

    /// <summary>
    /// Sets the Status column of the header with messageId. MessagesStatusUpdated fires only if a
    /// row matched, so unknown Ids are silently ignored.
    /// </summary>
    public void UpdateMessageStatus( string messageId, MessageStatus status )
    {
      Action action = () =>
                      {
                        _cmdUpdateStatus.Parameters[ "@Id" ].Value = messageId;
                        _cmdUpdateStatus.Parameters[ "@Status" ].Value = (int) status;

                        var count = _cmdUpdateStatus.ExecuteNonQuery();

                        if( count > 0 )
                        {
                          OnMessagesStatusUpdated( new MessageIdsEventArgs( messageId ) );
                        }
                      };

      TryToPerform( action );
    }

    /// <summary>
    /// Returns every stored header as a fully read list, so the result stays valid after the lock
    /// is released or the connection is rebuilt.
    /// </summary>
    public IEnumerable<MessageHeader> GetHeaders()
    {
      Func<IEnumerable<MessageHeader>> func = () =>
                                              {
                                                var headers = new List<MessageHeader>();

                                                using( var reader = _cmdSelectHeaders.ExecuteReader() )
                                                {
                                                  while(reader.Read())
                                                  {
                                                    headers.Add( ReadHeader( reader ) );
                                                  }
                                                }

                                                return headers;
                                              };
      return TryToPerform( func );
    }

    /// <summary>
    /// Loads the requested messages with their bodies. Ids with no stored header are simply absent
    /// from the result, and the result order is not tied to the input order.
    /// </summary>
    public IEnumerable<IMessage> GetMessages( IEnumerable<string> messageIds )
    {
      if( messageIds == null )
      {
        _log.Error( "The messageIds is null" );
        throw new ArgumentNullException( "messageIds" );
      }

      // The sequence is materialized once, so Any and AddIdParameters do not enumerate it twice.
      var ids = messageIds as string[] ?? messageIds.ToArray();
      if( !ids.Any() )
      {
        // An empty request returns at once and never reaches the database.
        return new IMessage[ 0 ];
      }

      Func<IEnumerable<IMessage>> func =
        () =>
        {
          var messages = new List<IMessage>();
          // The command text is rebuilt on every call because the IN list needs one parameter per
          // Id. It overwrites the text set in CreateCommands.
          _cmdSelectMessages.CommandText = string.Format( @"SELECT h.*, s.Body AS BodyString, b.Body AS BodyBlob
                            FROM {0} h
                            LEFT OUTER JOIN {1} s ON h.HeaderId = s.HeaderId
                            LEFT OUTER JOIN {2} b ON h.HeaderId = b.HeaderId
                            WHERE h.Id IN ({3})",
                                                          HeadersTableName,
                                                          BodyStringsTableName,
                                                          BodyBlobsTableName,
                                                          AddIdParameters( _cmdSelectMessages, ids ) );

          using( var reader = _cmdSelectMessages.ExecuteReader() )
          {
            while(reader.Read())
            {
              messages.Add( ReadMessage( reader ) );
            }
          }

          return messages;
        };

      return TryToPerform( func );
    }

    /// <summary>
    /// Deletes only the header row. The ON DELETE CASCADE keys remove the matching body row,
    /// because CreateConnection turns foreign_keys on. MessagesDeleted fires only if a row was
    /// deleted and raiseEvent is true.
    /// </summary>
    public void Delete( string messageId, bool raiseEvent = true )
    {
      Action action = () =>
                      {
                        _cmdDelete.Parameters[ "@Id" ].Value = messageId;

                        var count = _cmdDelete.ExecuteNonQuery();

                        if( count > 0 )
                        {
                          if( raiseEvent )
                          {
                            OnMessagesDeleted( new MessageIdsEventArgs( messageId ) );
                          }
                        }
                      };

      TryToPerform( action );
    }

    #endregion

    #region Non-Public Section

    /// <summary>
    /// Migrates a Release1_0 file: it reads all messages into memory, deletes and recreates the
    /// file with the current schema, then inserts each message again. All reads finish before
    /// CloseConnection. Between File.Delete and the last Insert, the messages exist only in memory.
    /// </summary>
    private void UpdateDatabase()
    {
      var headers = GetHeaders();
      var list = GetMessages( headers.Select( h => h.Id ) ).ToList();
      
      CloseConnection();
      File.Delete( _fileName );
      
      CreateConnection();
      CreateTables();
      CreateCommands();

      list.ForEach( m =>
                    {
                      // Insert passes the handler values of this moment. No subscriber can be
                      // attached while the constructor is still running, so these events reach no
                      // one.
                      Insert( m, true );
                    } );
    }

    /// <summary>
    /// Opens a new connection to _fileName and applies per-connection settings. It throws if a
    /// connection already exists, and rethrows any open failure after logging it.
    /// </summary>
    private void CreateConnection()
    {
      _log.Trace( "Creating SQLite connection to the {0}", _fileName );

      if( _connection != null )
      {
        throw new InvalidOperationException( "SQLite connection exists already" );
      }

      try
      {
        _connection = SqliteConnection.Create( _fileName );
        _connection.Open();
      }

      catch( Exception ex )
      {
        _log.Error( "Unable to create SQLite connection to the {0} : {1}", _fileName, ex );
        throw;
      }

      // Mode 1 is FULL auto-vacuum, which lets SQLite shrink the file as rows are deleted. SQLite
      // only applies this to a database that has no tables yet, so it affects newly created files.
      using( var cmd = SqliteConnection.Create( "PRAGMA auto_vacuum = 1", _connection ) )
      {
        cmd.ExecuteNonQuery();
      }

      // SQLite leaves foreign keys off by default and the setting is per connection. It is
      // therefore reapplied on every reconnect so the cascading deletes keep working.
      using( var cmd = SqliteConnection.Create( "PRAGMA foreign_keys = ON", _connection ) )
      {
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Disposes every prepared command, then the connection, and clears _connection so
    /// CreateConnection can run again. Any exception is logged and swallowed, so the retry loop
    /// continues into its reconnect.
    /// </summary>
    private void CloseConnection()
    {
      try
      {
        _cmdBegin.Dispose();
        _cmdEnd.Dispose();
        _cmdFindMessage.Dispose();
        _cmdInsertHeader.Dispose();
        _cmdLastInsertRowId.Dispose();
        _cmdInsertBodyBlobs.Dispose();
        _cmdInsertBodyStrings.Dispose();
        _cmdUpdateStatus.Dispose();
        _cmdDelete.Dispose();
        _cmdSelectMessages.Dispose();
        _cmdSelectHeaders.Dispose();

        _connection.Close();
        _connection.Dispose();
        _connection = null;
      }

      catch( Exception ex )
      {
        _log.Error( "Error on {0} closing {1}", _fileName, ex );
      }
    }
    private void CreateTables()
    {
      _log.Trace( "Create tables if not exist" );

      // HeaderId is the rowid alias read back by _cmdLastInsertRowId. Id holds the message Id and
      // is UNIQUE, so a second header with the same Id fails instead of being added.
      var cmdText = string.Format( @"CREATE TABLE IF NOT EXISTS {0} (
                    HeaderId INTEGER PRIMARY KEY,
                    Id TEXT NOT NULL UNIQUE,
                    OrderId INT NOT NULL,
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
                    Size INT NOT NULL)", HeadersTableName );

      using( var cmd = SqliteConnection.Create( cmdText, _connection ) )
      {
        cmd.ExecuteNonQuery();
      }

      // Every statement uses IF NOT EXISTS because this also runs after each reconnect, on a file
      // that already holds the tables and indexes.
      cmdText = string.Format( @"CREATE INDEX IF NOT EXISTS idx{0}DstAddrSrv ON {0} (DstAddrSrv)", HeadersTableName );
      using( var cmd = SqliteConnection.Create( cmdText, _connection ) )
      {
        cmd.ExecuteNonQuery();
      }

      // Each body table references its header by HeaderId and is cascaded on delete. Insert writes
      // a message's body to only one of the two tables.
      cmdText = string.Format( @"CREATE TABLE IF NOT EXISTS {0} (
                    BodyId INT PRIMARY KEY,
                    HeaderId INTEGER REFERENCES {1}(HeaderId) ON DELETE CASCADE,
                    Body TEXT NOT NULL)", BodyStringsTableName, HeadersTableName );

      using( var cmd = SqliteConnection.Create( cmdText, _connection ) )
      {
        cmd.ExecuteNonQuery();
      }

      cmdText = string.Format( @"CREATE INDEX IF NOT EXISTS idx{0}HeaderId ON {0} (HeaderId)", BodyStringsTableName );
      using( var cmd = SqliteConnection.Create( cmdText, _connection ) )
      {
        cmd.ExecuteNonQuery();
      }

      cmdText = string.Format( @"CREATE TABLE IF NOT EXISTS {0} (
                    BodyId INT PRIMARY KEY,
                    HeaderId INTEGER REFERENCES {1}(HeaderId) ON DELETE CASCADE,
                    Body BLOB NOT NULL)", BodyBlobsTableName, HeadersTableName );

      using( var cmd = SqliteConnection.Create( cmdText, _connection ) )
      {
        cmd.ExecuteNonQuery();
      }

      cmdText = string.Format( @"CREATE INDEX IF NOT EXISTS idx{0}HeaderId ON {0} (HeaderId)", BodyBlobsTableName );
      using( var cmd = SqliteConnection.Create( cmdText, _connection ) )
      {
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Builds all reusable commands against the current _connection. The placeholder values only
    /// establish parameter names, which callers overwrite before each execution.
    /// </summary>
    private void CreateCommands()
    {
      // BEGIN and END wrap the header and body inserts of Insert in one transaction.
      _cmdBegin = SqliteConnection.Create( "BEGIN", _connection );
      _cmdEnd = SqliteConnection.Create( "END", _connection );
      
      // Counts headers with a given Id; Insert uses the count to skip messages already stored.
      _cmdFindMessage = SqliteConnection.Create( string.Format( "SELECT COUNT(*) FROM {0} WHERE Id = @Id",
                                                                HeadersTableName ),
                                                 _connection );
      _cmdFindMessage.Parameters.Add( SqliteConnection.Create( "@Id", string.Empty ) );

      _cmdInsertHeader = SqliteConnection.Create( string.Format(
        @"INSERT INTO {0} (
                Id,
                CorrelationId,
                OrderId,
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
                VALUES (
                @Id,
                @CorrelationId,
                @OrderId,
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
                @Size)", HeadersTableName ),
                                                  _connection );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@Id", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@CorrelationId", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@OrderId", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@Type", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@Status", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@Task", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@DstAddrSrv", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@DstAddrApp", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@SrcAddrSrv", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@SrcAddrApp", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@ClbAddrSrv", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@ClbAddrApp", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@HasException", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@ExceptionTypeName", string.Empty ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@DeliveryType", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@DeliveryTimeout", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@ConnectionType", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@VerificationType", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@EncryptionType", 0 ) );
      _cmdInsertHeader.Parameters.Add( SqliteConnection.Create( "@Size", 0 ) );

      // Reads back the HeaderId of the last inserted row. It relies on running on the same
      // connection directly after _cmdInsertHeader, which the lock in TryToPerform keeps together.
      _cmdLastInsertRowId = SqliteConnection.Create( string.Format(
        "SELECT HeaderId FROM {0} WHERE rowid = last_insert_rowid()", HeadersTableName ), _connection );

      _cmdInsertBodyBlobs = SqliteConnection.Create( string.Format(
        "INSERT INTO {0} (HeaderId, Body) VALUES (@HeaderId, @Body)", BodyBlobsTableName ), _connection );
      _cmdInsertBodyBlobs.Parameters.Add( SqliteConnection.Create( "@HeaderId", 0L ) );
      _cmdInsertBodyBlobs.Parameters.Add( SqliteConnection.Create( "@Body", new byte[ 0 ] ) );

      _cmdInsertBodyStrings = SqliteConnection.Create( string.Format(
        "INSERT INTO {0} (HeaderId, Body) VALUES (@HeaderId, @Body)", BodyStringsTableName ), _connection );
      _cmdInsertBodyStrings.Parameters.Add( SqliteConnection.Create( "@HeaderId", 0L ) );
      _cmdInsertBodyStrings.Parameters.Add( SqliteConnection.Create( "@Body", string.Empty ) );

      _cmdUpdateStatus = SqliteConnection.Create( string.Format( "UPDATE {0} SET Status = @Status WHERE Id = @Id",
                                                                 HeadersTableName ),
                                                  _connection );
      _cmdUpdateStatus.Parameters.Add( SqliteConnection.Create( "@Status", 0 ) );
      _cmdUpdateStatus.Parameters.Add( SqliteConnection.Create( "@Id", string.Empty ) );

      _cmdDelete = SqliteConnection.Create( string.Format( "DELETE FROM {0} WHERE Id = @Id", HeadersTableName ),
                                            _connection );
      _cmdDelete.Parameters.Add( SqliteConnection.Create( "@Id", string.Empty ) );

      // The @Ids form is replaced by GetMessages, which rewrites CommandText and the parameter
      // list for each request.
      _cmdSelectMessages = SqliteConnection.Create(
        string.Format( @"SELECT h.*, s.Body AS BodyString, b.Body AS BodyBlob
                            FROM {0} h
                            LEFT OUTER JOIN {1} s ON h.HeaderId = s.HeaderId
                            LEFT OUTER JOIN {2} b ON h.HeaderId = b.HeaderId
                            WHERE h.Id IN (@Ids)",
                       HeadersTableName, BodyStringsTableName, BodyBlobsTableName ), _connection );
      _cmdSelectMessages.Parameters.Add( SqliteConnection.Create( "@Ids", string.Empty ) );
      
      // Also used by DetermineDbVersion, which inspects only the column schema of its result.
      _cmdSelectHeaders = SqliteConnection.Create( string.Format( "SELECT * FROM {0} ", HeadersTableName ),
                                                   _connection );
    }

    /// <summary>
    /// Detects whether the header table has an OrderId column. It finds the ColumnName column of
    /// the reader's schema table and scans its rows; any row naming OrderId gives Release1_1, and
    /// otherwise the result is Release1_0.
    /// </summary>
    private DbVersion DetermineDbVersion()
    {
      Func<DbVersion> func = () =>
                             {
                               var result = DbVersion.Release1_0;

                               using( var reader = _cmdSelectHeaders.ExecuteReader() )
                               {
                                 var tbl = reader.GetSchemaTable();

                                 foreach( DataColumn col in tbl.Columns )
                                 {
                                   if( col.ColumnName.Cmp( "ColumnName" ) )
                                   {
                                     foreach( DataRow row in tbl.Rows )
                                     {
                                       if( row[ col ].ToString().Cmp( "OrderId" ) )
                                       {
                                         result = DbVersion.Release1_1;
                                         // This break ends the row scan; the outer break after it
                                         // stops the column loop once ColumnName has been handled.
                                         break;
                                       }
                                     }

                                     break;
                                   }
                                 }
                               }

                               return result;
                             };

      return TryToPerform( func );
    }

    /// <summary>
    /// Builds a message from one joined row: header fields, exception data and body. A non-NULL
    /// blob column wins, and otherwise the string column supplies the body.
    /// </summary>
    private Message ReadMessage( IDataRecord reader )
    {
      var header = ReadHeader( reader );

      var message = new Message
                    {
                      Header = header,
                      HasException = ExtractData( reader, "HasException", 0 ) == 1,
                      ExceptionTypeName = ExtractData<string>( reader, "ExceptionTypeName", null )
                    };

      var body = reader[ "BodyBlob" ];
      if( !( body is DBNull ) )
      {
        message.Body = body;
      }
      else
      {
        message.Body = reader[ "BodyString" ];
      }

      return message;
    }

    /// <summary>
    /// Maps one header row back to a MessageHeader. NOT NULL columns are cast directly, while
    /// nullable text columns go through ExtractData and turn NULL into null.
    /// </summary>
    private MessageHeader ReadHeader( IDataRecord reader )
    {
      var id = (string) reader[ "Id" ];
      var correlationId = ExtractData<string>( reader, "CorrelationId", null );
      // Release1_0 files have no OrderId column, so it is not read there and those messages get
      // order 0.
      var orderId = _dbVersion == DbVersion.Release1_1 ? (int) reader[ "OrderId" ] : 0;
      var type = (MessageType) (int) reader[ "Type" ];
      var status = (MessageStatus) (int) reader[ "Status" ];
      var task = ExtractData<string>( reader, "Task", null );

      var dstAddrSrv = ExtractData<string>( reader, "DstAddrSrv", null );
      var dstAddrApp = ExtractData<string>( reader, "DstAddrApp", null );
      var srcAddrSrv = ExtractData<string>( reader, "SrcAddrSrv", null );
      var srcAddrApp = ExtractData<string>( reader, "SrcAddrApp", null );
      var clbAddrSrv = ExtractData<string>( reader, "ClbAddrSrv", null );
      var clbAddrApp = ExtractData<string>( reader, "ClbAddrApp", null );

      var deliveryType = (MessageDeliveryType) (int) reader[ "DeliveryType" ];
      var deliveryTimeout = (int) reader[ "DeliveryTimeout" ];
      var connectionType = (MessageDeliveryConnectionType) (int) reader[ "ConnectionType" ];
      var verificationType = (MessageDeliveryVerificationType) (int) reader[ "VerificationType" ];
      var encryptionType = (MessageDeliveryEncryptionType) (int) reader[ "EncryptionType" ];

      var size = (int) reader[ "Size" ];

      // The address members use nested initializers. These set Server and Application on the
      // address objects the new header already holds, rather than assigning new objects.
      return new MessageHeader
                   {
                     Id = id,
                     CorrelationId = correlationId,
                     Type = type,
                     Status = status,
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
                     OrderId = orderId,
                     DeliveryType = deliveryType,
                     MessageDeliveryTimeout = deliveryTimeout,
                     ConnectionType = connectionType,
                     VerificationType = verificationType,
                     EncryptionType = encryptionType,
                     Size = size
                   };
    }

    private static string AddIdParameters( DbCommand cmd, IEnumerable<string> input )
    {
      cmd.Parameters.Clear();

      var result = new StringBuilder( "'<NOTHING>', " );
      var idx = 0;

      foreach( var s in input )
      {
        var name = "@Id" + idx++;
        cmd.Parameters.Add( SqliteConnection.Create( name, (object) s ) );
        result.AppendFormat( "{0}, ", name );
      }

      // Remove the last ", " 
      result.Remove( result.Length - 2, 2 );

      return result.ToString();
    }

    private void OnMessagesInserted( MessageIdsEventArgs e )
    {
      RaiseEvent( MessagesInserted, e );
    }

    private void OnMessagesStatusUpdated( MessageIdsEventArgs e )
    {
      RaiseEvent( MessagesStatusUpdated, e );
    }

    private void OnMessagesDeleted( MessageIdsEventArgs e )
    {
      RaiseEvent( MessagesDeleted, e );
    }

    /// <summary>
    /// Runs the handler on a thread-pool thread so callers do not wait for subscribers. The
    /// delegate is captured when this is called, so subscribers added afterwards do not receive
    /// this event.
    /// </summary>
    private void RaiseEvent( EventHandler<MessageIdsEventArgs> handler, MessageIdsEventArgs e )
    {
      ThreadPool.QueueUserWorkItem( o =>
                                    {
                                      var h = handler;

                                      // ReSharper disable once PossibleNullReferenceException
                                      // ReSharper disable once ImplicitlyCapturedClosure
                                      if( h != null ) h( this, e );
                                    } );
    }
    
    /// <summary>
    /// Runs the action under the lock up to NumberOfReadRetries times. After each failure it logs,
    /// rebuilds the connection, tables and commands, and reruns the whole action from the start.
    /// After the last failure it throws InvalidOperationException, and an exception thrown by the
    /// rebuild itself leaves the loop at once.
    /// </summary>
    private void TryToPerform( Action action )
    {
      for( int idx = 0; idx < NumberOfReadRetries; idx++ )
      {
        try
        {
          lock( _syncObject )
          {
            action();
          }

          // Mission accomplished!
          return;
        }

        catch( Exception ex )
        {
          _log.Error( "An exception is caught while trying to perform an action on iteration {0}: {1}", idx, ex );

          lock( _syncObject )
          {
            CloseConnection();
            CreateConnection();
            CreateTables();
            CreateCommands();
          }
        }
      }

      _log.Warn( "Failed to perform the action in the fixed number of iterations" );
      throw new InvalidOperationException( "Failed to perform the action in the fixed number of iterations" );
    }

    /// <summary>
    /// Uses the same retry scheme as the Action overload and returns the function's result. The
    /// result is produced inside the lock, so it must be fully read there, as the list-building
    /// readers here do.
    /// </summary>
    private TResult TryToPerform<TResult>( Func<TResult> func )
    {
      for( int idx = 0; idx < NumberOfReadRetries; idx++ )
      {
        try
        {
          TResult result;

          lock( _syncObject )
          {
            result = func();
          }

          // Mission accomplished!
          return result;
        }
        
        catch( Exception ex )
        {
          _log.Error( "An exception is caught while trying to perform an action on iteration {0}: {1}", idx, ex );

          lock( _syncObject )
          {
            CloseConnection();
            CreateConnection();
            CreateTables();
            CreateCommands();
          }
        }
      }

      _log.Error( "Failed to execute the function in the fixed number of iterations" );
      throw new InvalidOperationException( "Failed to execute the function in the fixed number of iterations" );
    }

    /// <summary>
    /// Returns defaultData for a NULL column and otherwise casts the value to T. The cast throws if
    /// the stored value's type differs from T.
    /// </summary>
    private static T ExtractData<T>( IDataRecord reader, string key, T defaultData )
    {
      var data = reader[ key ];

      return data is DBNull
               ? defaultData
               : (T) data;
    }
    
    /// <summary>
    /// Disposing closes all commands and the connection through CloseConnection.
    /// </summary>
    protected override void HandleDisposing()
    {
      CloseConnection();
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Release1_0 marks header tables without an OrderId column. Release1_1 is the current schema,
    /// as created by CreateTables.
    /// </summary>
    private enum DbVersion
    {
      Release1_0,
      Release1_1
    }

    #endregion
  }
}
