/*
 * Builds drivers for large data transfer sessions. The constructor reads the transfer buffer size
 * and the cap on parallel data block requests from settings once, and keeps them with the shared
 * protocol subsystem and session database. Create passes all four to a new
 * DataTransferSessionDriver for each call. CreateNullSessionDriver returns a driver that gets only
 * the data id. A factory can only exist once all three dependencies are non-null.
 */
using System;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    public class DataTransferSessionDriverFactory : IDataTransferSessionDriverFactory
    {
        #region DataTransferSessionDriverFactory Implementation

        public DataTransferSessionDriverFactory(ISettings settings, ITransferProtocolSubsystem transferProtocolSubsystem, IThreadSafeSessionDatabase threadSafeSessionDatabase)
        {
            // The null checks run before any settings read, so a null argument throws
            // ArgumentNullException instead of failing inside ReadValue.
            if (settings == null) throw new ArgumentNullException("settings");
            if (transferProtocolSubsystem == null) throw new ArgumentNullException("transferProtocolSubsystem");
            if (threadSafeSessionDatabase == null) throw new ArgumentNullException("threadSafeSessionDatabase");

            // Both values are read under the same section key, once per factory, into readonly
            // fields, so drivers made later by this factory keep these values even if the settings
            // change.
            _transferBufferSize = settings.ReadValue<Int32>("002C0022-2697-0777-8992-54600EED57BC", "TransferBufferSize");
            _maxNumberOfParallelDataBlockRequests = settings.ReadValue<Int32>("002C0022-2697-0777-8992-54600EED57BC", "MaxNumberOfParallelDataBlockRequests");
            _transferProtocolSubsystem = transferProtocolSubsystem;
            _threadSafeSessionDatabase = threadSafeSessionDatabase;
        }

        public IDataTransferSessionDriver Create(DataId dataId, MessageDeliveryVerificationType messageDeliveryVerificationType)
        {
            // Each call returns a new driver, but every driver from this factory shares the same
            // subsystem and database instances; dataId and the verification type are passed on
            // without checks here.
            return new DataTransferSessionDriver(_transferProtocolSubsystem,
                                                 _threadSafeSessionDatabase,
                                                 dataId,
                                                 _transferBufferSize,
                                                 _maxNumberOfParallelDataBlockRequests,
                                                 messageDeliveryVerificationType);
        }

        public IDataTransferSessionDriver CreateNullSessionDriver(DataId dataId)
        {
           // This driver gets no subsystem, database, buffer size or request limit, only the data
           // id.
           return new NullDataTransferSessionDriver(dataId);
        }

        #endregion

        #region Private Members

        private readonly ITransferProtocolSubsystem _transferProtocolSubsystem;
        private readonly IThreadSafeSessionDatabase _threadSafeSessionDatabase;
        private readonly Int32 _transferBufferSize;
        private readonly Int32 _maxNumberOfParallelDataBlockRequests;

        #endregion
    }
}
