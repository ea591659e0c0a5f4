/*
 * Serializable outcome of a large data transfer: the transfer state, a Status and an optional
 * exception. The two-argument constructor leaves Exception null. The parameterless one leaves all
 * three properties at their defaults (null Status and Exception, default enum value), and callers
 * fill them through the public setters.
 */
using System;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    [System.Serializable]
    public class LargeDataTransferResult
    {
        #region Constructors

        public LargeDataTransferResult(LargeDataTransferState transferState, Status status, Exception exception)
        {
            TransferState = transferState;
            Status = status;
            Exception = exception;
        }

        public LargeDataTransferResult(LargeDataTransferState transferState, Status status)
        {
            TransferState = transferState;
            Status = status;
        }

        public LargeDataTransferResult()
        {
        }

        #endregion

        #region Properties

        public LargeDataTransferState TransferState { get; set; }
        public Status Status { get; set; }
        public Exception Exception { get; set; }

        #endregion
    }
}
