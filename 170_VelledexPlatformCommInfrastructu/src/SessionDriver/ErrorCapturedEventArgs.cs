/*
 * Wraps one captured exception for an event. A null exception is rejected, so handlers can read
 * Exception without checking for null.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    public class ErrorCapturedEventArgs : EventArgs
    {
        public ErrorCapturedEventArgs(Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
