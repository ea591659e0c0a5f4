using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session
{
    /// <summary>
    ///     This class is used to write a buffer of received bytes into the file identified by <see cref="StorageSlotName"/> that resides within <see cref="WorkingFolder"/>.
    /// The sequence of actions required to prepare, write and release a session is:
    /// 1. Initialize the session using <see cref="DataTransferSessionFactory"/>;
    /// 2. Call <see cref="AssignStorageSlotName" />;
    /// 3. Call <see cref="Reserve" /> to allocate the space specified by number of bytes;
    /// 4. Call <see cref="Write" /> as many times as to write all the bytes reserved;
    /// 5. Call <see cref="Finish" /> to release the file.
    /// Calling <see cref="AssignStorageSlotName" /> or <see cref="Reserve"/> afterwards will result in an exception
    /// until the file is released by calling <see cref="Unreserve"/>.
    /// If the transmission cannot be finished, it is required to call <see cref="Unreserve" /> to make the file cleaup.
    /// </summary>
    [Serializable]
    public class FileDataTransferSession : IDataTransferSession
    {
        /// <summary>
        /// Every reserved byte is filled with this value, so the temporary file's content before a
        /// chunk lands is a run of this byte rather than zeros.
        /// </summary>
        private const byte ReserveByte = 0xFF;            //  The byte used to reserve space on a disk
        /// <summary>
        /// Reservation writes in blocks of this size (512 * 1024 = 524288 bytes). For example,
        /// 1,200,000 bytes take three writes: 524288, 524288 and 151424.
        /// </summary>
        private const int ReserveBufferSize = 512 * 1024; //  The size of a buffer with a block of space reserved per single write operation
        private const string TempFileExtension = "tmp";   //  The extension of the temporary file created before a transfer is completed
        private readonly int _diskSpaceLimit;             //  The maximum file size allowed on the disk

        /// <summary>
        ///     The initialization constructor for a factory.
        /// </summary>
        public FileDataTransferSession()
        {
        }

        /// <summary>
        ///     Initializes a new session based on the working folder and session ID.
        /// </summary>
        /// <param name="workingFolder">
        ///     Root folder where the file being transferred will be stored. The same folder is used as a temporary storage 
        /// until the transmission has been successfully completed, at which point the file is renamed and stored in the same folder.
        /// </param>
        /// <param name="sessionId">
        ///     The session used to make active sessions unique.
        /// </param>
        /// <param name="creationDate">
        ///     The session creation timestamp.
        /// </param>
        /// <param name="sourceServer">
        ///     The session originator's name.
        /// </param>
        /// <param name="sourceApp">
        ///     The session originator's presentation name.
        /// </param>
        /// <param name="diskSpaceLimit">
        ///     The maximum size of a file permitted on the current disk.
        /// </param>
        public FileDataTransferSession(string workingFolder, string sessionId, DateTime creationDate, string sourceServer, string sourceApp, int diskSpaceLimit)
        {
            if (string.IsNullOrEmpty(workingFolder))
            {
                _log.Error("The working folder is null");
                throw new ArgumentException("The working folder cannot be empty", "workingFolder");
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                _log.Error("The session Id is null");
                throw new ArgumentNullException("sessionId");
            }

            if (string.IsNullOrEmpty(sourceServer))
            {
                _log.Error("The source server is null");
                throw new ArgumentException("The source server cannot be empty", "sourceServer");
            }

            if (!Directory.Exists(workingFolder))
            {
                _log.Error("The working folder is not found: {0}", workingFolder);
                throw new DirectoryNotFoundException(string.Format("The working folder is not found: {0}", workingFolder));
            }

            WorkingFolder = workingFolder;
            SessionId = sessionId;
            CreationDate = creationDate;
            SourceServer = sourceServer;
            SourceApp = sourceApp;
            _diskSpaceLimit = diskSpaceLimit;
        }

        /// <summary>
        ///     Undermine database being used to store this instance and update it when a property is changed.
        /// </summary>
        internal IDataTransferSessionDatabase ParentDatabase
        {
            get;
            set;
        }

        #region Properties

        /// <summary>
        ///     The unique identifier of a data transfer session. Being used in conjunction with <see cref="SourceServer"/> to make the session unique.
        /// </summary>
        public string SessionId
        {
            get;
            set;
        }

        /// <summary>
        ///     The name of the directory to store the file being transferred until the transmission is complete. The same directory is used to
        /// move the file once the transmission is successfully completed.
        /// </summary>
        public string WorkingFolder
        {
            get;
            set;
        }

        /// <summary>
        ///     Whether a buffer to store the received bytes has been allocated.
        /// </summary>
        public bool IsReserved
        {
            get;
            set;
        }

        /// <summary>
        ///     The timestamp indiciating when the session has been created.
        /// </summary>
        public DateTime CreationDate
        {
            get;
            set;
        }

        /// <summary>
        ///      The session name being used as a destination storage slot for the transferred file. Should not be a complete path but instead
        /// composed in a form of ServerName_FileName.
        /// </summary>
        public string StorageSlotName
        {
            get;
            set;
        }

        /// <summary>
        ///     The server name where the session originated from.
        /// </summary>
        public string SourceServer
        {
            get;
            set;
        }

        /// <summary>
        ///     The application caption where the session originated from.
        /// </summary>
        public string SourceApp
        {
            get;
            set;
        }

        /// <summary>
        ///     The total number of bytes used to reserve space for the file.
        /// </summary>
        public long BytesReserved
        {
            get;
            set;
        }

        /// <summary>
        ///     The total number of bytes written into the reserved file so far.
        /// </summary>
        public long BytesWritten
        {
            get;
            set;
        }

        /// <summary>
        ///     Whether the file transmission is complete and all the bytes are written to the storage slot.
        /// </summary>
        public bool IsFinished
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in a backing field so the public setter can persist every change, while
        /// UpdateIsPaused can change the flag without writing to the database.
        /// </summary>
        private bool _isPaused;

        /// <summary>
        ///     Whether the file transmission is paused.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }
            set
            {
                _isPaused = value;
                // ParentDatabase must be set before IsPaused is assigned through this setter, or
                // the call throws a NullReferenceException.
                ParentDatabase.Update(this);
            }
        }

        #endregion

        /// <summary>
        ///     The full path to the temporary file being used to store the content while the transfer is in progress.
        /// </summary>
        private string TempFilePath
        {
            get
            {
                // The temporary name keeps the slot name and appends the extension, so the
                // completed file can be produced by a single File.Move.
                var tempStorageSlot = string.Format("{0}.{1}", StorageSlotName, TempFileExtension);    // Wt_File.b -> Wt_File.b.tmp
                var tempStoragePath = Path.Combine(WorkingFolder, tempStorageSlot);                    // \Sessions\Wt_File.b.tmp
                return tempStoragePath;
            }
        }

        /// <summary>
        ///     The full path of a file being transferred.
        /// </summary>
        private string RealFilePath
        {
            get
            {
                var realStoragePath = Path.Combine(WorkingFolder, StorageSlotName);                    // \Sessions\Wt_File.b
                return realStoragePath;
            }
        }

        /// <summary>
        ///     To be used by clients to assign a storage slot name for a session.
        /// </summary>
        /// <param name="storageSlotName">
        ///     Storage slot name to be assigned. Thould be unique. Cannot be empty.
        /// </param>
        public void AssignStorageSlotName(string storageSlotName)
        {
            // Renaming the slot while a temporary file exists would leave that file orphaned,
            // because TempFilePath is derived from StorageSlotName.
            EnsureNotReserved();

            if (string.IsNullOrEmpty(storageSlotName))
            {
                _log.Error("The storage slot name cannot be empty");
                throw new ArgumentException("The storage slot name cannot be empty", "storageSlotName");
            }

            // Only a bare file name is accepted. A name containing a directory part, or "." or
            // "..", would make RealFilePath and TempFilePath point outside WorkingFolder.
            if (storageSlotName != Path.GetFileName(storageSlotName) || storageSlotName == "." || storageSlotName == "..")
            {
                _log.Error("The storage slot name must be a file name within the working folder: {0}", storageSlotName);
                throw new ArgumentException("The storage slot name must be a file name within the working folder", "storageSlotName");
            }

            StorageSlotName = storageSlotName;
            // The slot name is persisted at once so a restarted session knows which file it was
            // using.
            ParentDatabase.Update(this);
        }

        /// <summary>
        ///     Reserves a space on the disk for the file.
        /// </summary>
        /// <param name="numberOfBytes">
        ///     The number of bytes to reserve.
        /// </param>
        public void Reserve(long numberOfBytes)
        {
            EnsureNotReserved();

            // Without a slot name, TempFilePath would resolve to WorkingFolder plus ".tmp".
            if (StorageSlotName == null)
            {
                _log.Error("The storage slot name is not assigned to reserve");
                throw new InvalidOperationException("The storage slot name is not assigned to reserve");
            }

            // Zero is allowed. It creates an empty temporary file, and the session can then be
            // finished without any writes.
            if (numberOfBytes < 0)
            {
                _log.Error("The number of bytes to reserve cannot be negative: {0}", numberOfBytes);
                throw new ArgumentOutOfRangeException("numberOfBytes", string.Format("The number of bytes to reserve cannot be negative: {0}", numberOfBytes));
            }

            // A completed file left over from an earlier transfer with the same slot name is
            // deleted first, because the later File.Move will not overwrite an existing target.
            if (File.Exists(RealFilePath))
            {
                _log.Warn("A file with the same name found ({0}). Clearing it before the space reservation...", RealFilePath);
                try
                {
                    File.Delete(RealFilePath);          // Eliminates an exception stating The file %s cannot be written to since there is an existing file with the same name.
                }
                catch (Exception e)
                {
                    _log.Warn("An exception is caught while clearing the existing file: {0}", e);
                    throw;
                }
            }

            var directory = Path.GetDirectoryName(TempFilePath);
            // The configured limit is checked before the free-space test below.
            Disk.CheckDiskSpace(directory, _diskSpaceLimit);

            ulong freeBytesAvailable;               // The bytes available on the disk at the moment
            Disk.GetDiskFreeSize(out freeBytesAvailable, directory);
            // The comparison is strict, so a request equal to the free space is also refused,
            // leaving at least one byte free.
            if (freeBytesAvailable <= (ulong)numberOfBytes)
            {
                var message = string.Format("There is not enough free disk space for the reservation. Requested number of bytes: {0}. Available bytes: {1}", numberOfBytes, freeBytesAvailable);
                _log.Error(message);
                throw new NotEnoughDiskSpaceException(message);
            }

            try
            {
                using (var stream = File.Open(TempFilePath, FileMode.Create, FileAccess.Write, FileShare.None)) // Create the temporary file where the transfer is being processed
                {
                    // The fill buffer is allocated once and reused for every block, rather than
                    // once per write.
                    var buffer = Enumerable.Repeat(ReserveByte, ReserveBufferSize).ToArray();                   // Instantiate a buffer to assist in the reservation process

                    // Reserve the required space based on the number of bytes specified by numberOfBytes parameter
                    var remainingBytes = numberOfBytes;
                    while (remainingBytes > 0)
                    {
                        // The final block is trimmed to the remainder, so the file ends up exactly
                        // numberOfBytes long. The cast to int is safe because the value never
                        // exceeds ReserveBufferSize.
                        var bytesToWrite = remainingBytes > ReserveBufferSize ? ReserveBufferSize : remainingBytes;
                        stream.Write(buffer, 0, (int) bytesToWrite);
                        remainingBytes -= bytesToWrite;

                        // Hunt down the progress notification event handlers
                        var e = new ReservationProgressEventArgs(numberOfBytes - remainingBytes, numberOfBytes);
                        _log.Trace("Reserving space for a session: {0} bytes out of {1}", e.BytesReserved, e.TotalBytesToReserve);
                        // Handlers run on the reserving thread after each block is written, so a
                        // slow handler slows down the reservation.
                        OnReservationProgress(e);
                    }
                }
            }
            catch (IOException e)
            {
                _log.Warn("An exception is caught while reserving space: {0}", e);
                // Only IOException triggers the rollback. Any other exception leaves the partly
                // written temporary file in place and the session state unchanged.
                Unreserve();       // In case of exception, roll back the operation by removing the temporary file
                throw;
            }

            // The counters and the flag are set only after the whole file has been written, so a
            // failure part-way never marks the session as reserved.
            BytesReserved = numberOfBytes;
            BytesWritten = 0;
            IsReserved = true;
            ParentDatabase.Update(this);
        }

        /// <summary>
        ///     Removes the temporary file reserved. Usually being called when the transmission is cancelled or when exception is caught.
        /// </summary>
        public void Unreserve()
        {
            try
            {
                if (File.Exists(TempFilePath))
                {
                    File.Delete(TempFilePath);
                }
            }
            catch (Exception e)
            {
                _log.Warn("An exception is caught while unreserving space: {0}", e);
                throw;
            }
            finally
            {
                // The state is reset in finally, so the session becomes unreserved and is
                // persisted even when the deletion throws. The exception is still rethrown.
                BytesReserved = 0;
                BytesWritten = 0;
                IsReserved = false;
                ParentDatabase.Update(this);
            }
        }

        /// <summary>
        ///     Writes the buffer into the reserved block of bytes at the specified offset.
        /// </summary>
        /// <param name="buffer">
        ///     A block of bytes to save into the file.
        /// </param>
        /// <param name="offset">
        ///     The zero-based position in the file where to put the bytes.
        /// </param>
        public void Write(long offset, byte[] buffer)
        {
            EnsureReserved();

            if (offset < 0)
            {
                _log.Error("The offset cannot be negative");
                throw new ArgumentOutOfRangeException("offset", "The offset cannot be negative");
            }

            if (buffer == null)
            {
                _log.Error("The buffer is null");
                throw new ArgumentNullException("buffer");
            }

            // The range check prevents a write from extending the file past its reserved size. For
            // example, with 1000 bytes reserved, offset 900 plus 200 bytes is rejected.
            if ((offset + buffer.Length) > BytesReserved)
            {
                _log.Error("The sum of offset and buffer length is greater than the reserved bytes number");
                throw new ArgumentException("The sum of offset and buffer length is greater than the reserved bytes number");
            }

            // The file is reopened for every chunk and closed straight away, so nothing stays open
            // between writes and each write is on disk before its progress is persisted.
            using (var stream = File.Open(TempFilePath, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                // Chunks can arrive in any order, because each one is placed at its own offset.
                stream.Position = offset;
                stream.Write(buffer, 0, buffer.Length);
            }

            // This counter adds up the lengths of all chunks written. Rewriting the same range
            // counts twice, so it equals BytesReserved only when the chunks do not overlap.
            BytesWritten += buffer.Length;
            ParentDatabase.Update(this);
        }

        /// <summary>
        ///     Completes the transmission and renames the file so it is available for use.
        /// </summary>
        public void Finish()
        {
            EnsureReserved();

            // Completion is judged only by the byte count, so every reserved byte must have been
            // accounted for before the rename.
            if (BytesReserved != BytesWritten)
            {
                var message = string.Format("The session cannot be finished. Bytes reserved: {0}. Bytes written: {1}", BytesReserved, BytesWritten);
                _log.Error(message);
                throw new InvalidOperationException(message);
            }

            try
            {
                // The move renames the temporary file to the slot name inside the same folder.
                // After it, TempFilePath no longer exists, so a later Unreserve has nothing to
                // delete.
                File.Move(TempFilePath, RealFilePath);
            }
            catch (Exception e)
            {
                _log.Warn("An exception is caught while finishing the session: {0}", e);
                throw;
            }

            // IsReserved stays true after finishing, so further assignment or reservation requires
            // Unreserve first.
            IsFinished = true;
            ParentDatabase.Update(this);
        }

        // The event to report the progress of reserving a buffer for the file being transferred
        public event EventHandler<ReservationProgressEventArgs> ReservationProgress;

        /// <summary>
        /// The logger is excluded from serialization and is reassigned after deserialization.
        /// </summary>
        [NonSerialized]
        private ILog _log = LogManager.Logger;       //  Logging service used by this session

        /// <summary>
        ///     Restores the logger on an instance created by deserialization.
        /// </summary>
        [OnDeserialized]
        private void RestoreLogger(StreamingContext context)
        {
            _log = LogManager.Logger;
        }

        /// <summary>
        ///     Throws an exception if the session has been reserved already.
        /// </summary>
        private void EnsureNotReserved()
        {
            if (IsReserved)
            {
                _log.Error("The underlying file has already been created. Unreserve it prior to changing the properties of the session");
                throw new InvalidOperationException("The underlying file has already been created. Unreserve it prior to changing the properties of the session");
            }
        }

        /// <summary>
        ///     Throws an exception if the session has not been reserved yet.
        /// </summary>
        private void EnsureReserved()
        {
            if (!IsReserved)
            {
                _log.Error("The underlying file has not been created yet. Assign its name and reserve it prior to writing into it");
                throw new InvalidOperationException("The underlying file has not been created yet. Assign its name and reserve it prior to writing into it");
            }
        }

        /// <summary>
        /// This sets the flag without persisting it, for rebuilding state that already came from
        /// the database.
        /// </summary>
        internal void UpdateIsPaused(bool isPaused)
        {
            _isPaused = isPaused;
        }

        #region Electing to receive events

        /// <summary>
        ///     Invokes clients that subscribed to the event.
        /// </summary>
        private void OnReservationProgress(ReservationProgressEventArgs e)
        {
            // The delegate is copied first so a handler unsubscribing on another thread cannot
            // null it between the check and the call.
            var temp = ReservationProgress;
            if (temp != null)
            {
                temp(this, e);
            }
        }

        #endregion
    }
}
