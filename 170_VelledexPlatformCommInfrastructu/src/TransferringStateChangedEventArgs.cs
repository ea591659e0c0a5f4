using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    public class TransferringStateChangedEventArgs : EventArgs
    {
        public TransferringStateChangedEventArgs(DataId dataId, object state, TransferringStateChangeType changeType,
            double percentage, Exception exception)
        {
            DataId = dataId;
            State = state;
            ChangeType = changeType;
            Percentage = percentage;
            Exception = exception;
        }

        public DataId DataId { get; private set; }

        /// <summary>
        /// The object the caller passed when it initiated the transfer.
        /// </summary>
        public object State { get; private set; }

        public TransferringStateChangeType ChangeType { get; private set; }

        public double Percentage { get; private set; }

        public Exception Exception { get; private set; }
    }
}
