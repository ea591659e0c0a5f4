/*
 * Builds FileDataTransferSession objects that all share the disk space limit given to this factory
 * and the ParentDatabase set on it when each session is made. Create makes a fresh session, and
 * Instantiate rebuilds one from saved fields. ParentDatabase is copied into each session at
 * creation, so it must be set before Create or Instantiate for sessions to receive it.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session
{
    public class FileDataTransferSessionFactory : IDataTransferSessionFactory
    {
        private readonly int _diskSpaceLimit;

        public SessionDatabase.IDataTransferSessionDatabase ParentDatabase { get; set; }

        public FileDataTransferSessionFactory(int diskSpaceLimit)
        {
            _diskSpaceLimit = diskSpaceLimit;
        }

        public IDataTransferSession Create(string sessionId, string workingFolder, DateTime creationDate, string sourceServer, string sourceApp)
        {
            // The session constructor takes workingFolder before sessionId, the reverse of this
            // method's parameter order.
            return new FileDataTransferSession(workingFolder, sessionId, creationDate, sourceServer, sourceApp, _diskSpaceLimit)
                              {
                                  ParentDatabase = ParentDatabase
                              };
        }

        public IDataTransferSession Instantiate(string sessionId, string workingFolder, bool isPaused, bool isReserved, DateTime creationDate,
            string storageSlotName, string sourceServer, string sourceApp, long bytesReserved, long bytesWritten, bool isFinished)
        {
            var session = new FileDataTransferSession(workingFolder, sessionId, creationDate, sourceServer, sourceApp, _diskSpaceLimit)
                              {
                                  ParentDatabase = ParentDatabase,
                                  BytesReserved = bytesReserved,
                                  BytesWritten = bytesWritten,
                                  IsReserved = isReserved,
                                  StorageSlotName = storageSlotName,
                                  IsFinished = isFinished
                              };
            // The paused flag is applied through UpdateIsPaused after the initializer has set the
            // other restored fields, not as an initializer property.
            session.UpdateIsPaused(isPaused);

            return session;
        }
    }
}
