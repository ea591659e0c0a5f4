using System;
using System.Collections.Generic;

using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;
using Velledex.Dragon.Utility.Settings;
using System.IO;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase
{
    /// <summary>
    /// This stores each session as its own file, named from its source server and ID, in the folder
    /// configured under Folders/SessionRepository.
    /// </summary>
    public class FileDataTransferSessionDatabase : IDataTransferSessionDatabase, IDisposable
    {
        /// <summary>
        /// This is a plain data-only copy used as the serialized form. It holds no logger, event
        /// handlers or database reference, and it stores the creation date as ticks.
        /// </summary>
        [Serializable]
        public class FileDataTransferSessionStub : IDataTransferSession
        {
            public event EventHandler<ReservationProgressEventArgs> ReservationProgress;

            public string SessionId { get; set; }
            public string WorkingFolder { get; set; } 
            public bool IsReserved { get; set; } 
            public DateTime CreationDate { get; set; }  
            public string StorageSlotName { get; set; } 
            public string SourceServer { get; set; } 
            public string SourceApp { get; set; }
            public long BytesReserved { get; set; } 
            public long BytesWritten { get; set; } 
            public bool IsFinished { get; set; }
            public bool IsPaused { get; set; }
            /// <summary>
            /// The creation date is saved as ticks and rebuilt with new DateTime(ticks).
            /// DateTimeKind is not preserved by this round trip.
            /// </summary>
            public long CreationDateTicks { get; set; }

            public void AssignStorageSlotName(string storageSlotName)
            {
                throw new NotSupportedException();
            }

            public void Reserve(long numberOfBytes)
            {
                throw new NotSupportedException();
            }

            public void Unreserve()
            {
                throw new NotSupportedException();
            }

            public void Write(long offset, byte[] buffer)
            {
                throw new NotSupportedException();
            }

            public void Finish()
            {
                throw new NotSupportedException();
            }
        }

        private const string SessionFileExtension = "ssn";            //  The extension of the file used to store a session between different streams
        private readonly string _sessionsFolder;                      //  The folder used to store the session files to make them persistent
        private readonly IDataTransferSessionFactory _sessionFactory; //  Session factory used to instantiate session objects

        public FileDataTransferSessionDatabase(ISettings settings, IDataTransferSessionFactory sessionFactory)
        {
            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }

            if (sessionFactory == null)
            {
                _log.Error("The session factory is null");
                throw new ArgumentNullException("sessionFactory");
            }

            // The folder is read once at construction, so a later settings change needs a new
            // instance.
            _sessionsFolder = settings.ReadValue<string>("Folders", "SessionRepository");

            if (!Directory.Exists(_sessionsFolder))
            {
                _log.Error("The session folder path does not exist: {0}", _sessionsFolder);
                throw new ArgumentException("The session folder path contained in the settings does not exist", "settings");
            }

            _sessionFactory = sessionFactory;
        }

        public void Dispose()
        {
            _log.Trace("Nothing to do to dispose");
        }

        /// <summary>
        ///     Serializes the session object into a file and stores it in the database.
        /// </summary>
        /// <param name="session">
        ///     The session to store within the database.
        /// </param>
        public void Insert(IDataTransferSession session)
        {
            _log.Trace("Inserting a session");

            if (session == null)
            {
                _log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            // An insert fails if a file for the same server and ID already exists, so one session
            // can never overwrite another.
            if (Exists(session))
            {
                _log.Error("The session already exists");
                throw new ArgumentException("The session already exists", "session");
            }

            SerializeTo(GetFilePath(session), session);
            _log.Trace("The session has been inserted");
        }

        /// <summary>
        ///     Deserializes the sessions found in the database folder.
        /// </summary>
        /// <returns>
        ///     A list of sessions stored in the database.
        /// </returns>
        public IEnumerable<IDataTransferSession> GetSessions()
        {
            _log.Trace("Populating a list of sessions");
            var result = new List<IDataTransferSession>();

            // Each call reads every session file from disk, so the cost grows with the number of
            // stored sessions. A file that fails to deserialize makes the whole call throw.
            foreach (var filePath in Directory.GetFiles(_sessionsFolder, string.Format("*.{0}", SessionFileExtension)))
            {
                var session = DeserializeFrom(filePath);
                result.Add(session);
            }

            _log.Trace("The list of sessions has been populated. Found: {0}", result.Count);
            return result;
        }

        /// <summary>
        ///     Whether a session file found in the database folder.
        /// </summary>
        /// <param name="sessionId">
        ///     The session identifier of interest.
        /// </param>
        /// <param name="sourceServer">
        ///     The session source server of interest.
        /// <returns>
        ///     Whether the session is present in the database folder.
        /// </returns>
        public bool Exists(string sessionId, string sourceServer)
        {
            return File.Exists(GetFilePath(sessionId, sourceServer));
        }

        /// <summary>
        ///     Whether the session file found in the database folder
        /// </summary>
        /// <param name="session">
        ///     The session of interest.
        /// </param>
        /// <returns>
        ///     Whether the session file found in the database folder
        /// </returns>
        public bool Exists(IDataTransferSession session)
        {
            return Exists(session.SessionId, session.SourceServer);
        }

        public void Update(IDataTransferSession session)
        {
            _log.Trace("Updateing a session");

            if (session == null)
            {
                _log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            // An update never creates a file, so a session must be inserted before any update.
            if (!Exists(session))
            {
                _log.Error("The session does not exist");
                throw new ArgumentException("The session does not exist", "session");
            }

            SerializeTo(GetFilePath(session), session);
            _log.Trace("The session has been updated");
        }

        public void Delete(IDataTransferSession session)
        {
            _log.Trace("Deleting a session");

            if (session == null)
            {
                _log.Error("The session is null");
                throw new ArgumentNullException("session");
            }

            if (!Exists(session))
            {
                _log.Error("The session does not exist");
                throw new ArgumentException("The session does not exist", "session");
            }

            File.Delete(GetFilePath(session));
            _log.Trace("The session has been deleted");
        }

        #region Implementation

        /// <summary>
        ///     Serializes the session into a file within the database folder. The filename is composed of concatination of the session source server and the session identifier.
        ///     Concatenating these two items should help ensure the file uniqueness in a case a file is written in different folders or transferred across different machines.
        /// </summary>
        /// <param name="filePath">
        ///     The file holding a configuration of this session.
        /// </param>
        /// <param name="session">
        ///     The session to save.
        /// </param>
        private static void SerializeTo(string filePath, IDataTransferSession session)
        {
            var tempSession = new FileDataTransferSessionStub
            {
                BytesReserved = session.BytesReserved,
                BytesWritten = session.BytesWritten,
                IsReserved = session.IsReserved,
                SessionId = session.SessionId,
                SourceServer = session.SourceServer,
                SourceApp = session.SourceApp,
                StorageSlotName = session.StorageSlotName,
                WorkingFolder = session.WorkingFolder,
                IsPaused = session.IsPaused,
                CreationDateTicks = session.CreationDate.Ticks,
                IsFinished = session.IsFinished
            };

            // File.OpenWrite does not truncate the file. Whether stale trailing bytes remain when
            // the new content is shorter depends on how Serializer reads the stream.
            using (var stream = File.OpenWrite(filePath))
            {
                Serializer.Serialize(tempSession, stream);
            }
        }

        /// <summary>
        ///     Constructs the file path based on session Id and source server.
        /// </summary>
        /// <param name="sessionId">
        /// </param>
        /// <param name="sourceServer">
        /// <returns></returns>
        private string GetFilePath(string sessionId, string sourceServer)
        {
            // The source server comes first and the two parts are joined with '#'. For example,
            // server "Wt" with ID "42" gives "Wt#42.ssn".
            var fileName = string.Format("{0}#{1}.{2}", sourceServer, sessionId, SessionFileExtension);
            // A separator in either part would place the session file outside the sessions folder,
            // so such names are rejected.
            if (fileName != Path.GetFileName(fileName))
            {
                _log.Error("The session Id and source server cannot contain path separators: {0}", fileName);
                throw new ArgumentException("The session Id and source server cannot contain path separators", "sessionId");
            }

            return string.Format("{0}\\{1}", _sessionsFolder, fileName);
        }

        /// <summary>
        ///     Constructs the file path based on session Id and source server.
        /// </summary>
        /// <param name="session">
        /// <returns></returns>
        private string GetFilePath(IDataTransferSession session)
        {
            return GetFilePath(session.SessionId, session.SourceServer);
        }

        private IDataTransferSession DeserializeFrom(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                var tempSession = Serializer.Deserialize<FileDataTransferSessionStub>(stream);
                // The factory rebuilds a full session from the stored fields, with the paused and
                // reserved flags restored as saved.
                return _sessionFactory.Instantiate(tempSession.SessionId, tempSession.WorkingFolder, tempSession.IsPaused, tempSession.IsReserved, new DateTime(tempSession.CreationDateTicks), tempSession.StorageSlotName, tempSession.SourceServer, tempSession.SourceApp, 
                                                   tempSession.BytesReserved, tempSession.BytesWritten, tempSession.IsFinished);
            }
        }

        // The logger used by this database to log session data
        private readonly ILog _log = LogManager.Logger;
       
        #endregion
    }
}
