/*
 * Reports an exception tied to a response and to the request it answers. The exception must not be
 * null, and neither ID may be null or empty.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem
{
    public class TransferExceptionEventArgs : EventArgs
    {
        public TransferExceptionEventArgs(DataId dataId, Exception exception,
            string responseId, string correspondingRequestId)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");
            if (string.IsNullOrEmpty(responseId))
                throw new ArgumentException("The response ID cannot be empty", "responseId");
            if (string.IsNullOrEmpty(correspondingRequestId))
                throw new ArgumentException("The corresponding request ID cannot be empty", "correspondingRequestId");
            // DataId is not checked, so it may be null, unlike in SessionStateChangedEventArgs.
            this.DataId = dataId;
            Exception = exception;
            ResponseId = responseId;
            CorrespondingRequestId = correspondingRequestId;
        }

        public DataId DataId { get; private set; }
        public Exception Exception { get; private set; }
        public string ResponseId { get; private set; }
        public string CorrespondingRequestId { get; private set; }
    }
}
