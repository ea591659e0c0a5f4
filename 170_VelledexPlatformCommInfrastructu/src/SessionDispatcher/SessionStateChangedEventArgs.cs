/*
 * Describes one change in a session's state, identified by a DataId that must not be null.
 * Percentage defaults to 0 and Exception to null when the raiser passes neither, and all values
 * are fixed after construction.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDispatcher
{
    public class SessionStateChangedEventArgs : EventArgs
    {
        public SessionStateChangedEventArgs(DataId dataId, SessionStateChangeType changeType,
            double percentage = 0, Exception exception = null)
        {
            if (dataId == null)
                throw new ArgumentNullException("dataId");
            this.DataId = dataId;
            ChangeType = changeType;
            Percentage = percentage;
            Exception = exception;
        }

        public DataId DataId { get; private set; }
        public SessionStateChangeType ChangeType { get; private set; }
        public double Percentage { get; private set; }
        public Exception Exception { get; private set; }
    }
}
