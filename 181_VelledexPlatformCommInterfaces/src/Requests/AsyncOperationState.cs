/*
 * Serializable progress snapshot of an async operation: its request id, a state type and a
 * progress value. OperationId must be non-null. Progress defaults to 0 and is not range-checked.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class AsyncOperationState
    {
        #region Constructors

        public AsyncOperationState(RequestId operationId, AsyncOperationStateType type, double progress = 0)
        {
            if (operationId == null)
            {
                throw new ArgumentNullException("operationId");
            }

            OperationId = operationId;
            Type = type;
            Progress = progress;   
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public AsyncOperationState()
        {}

        #endregion

        #region Methods

        public override string ToString()
        {
            // F0 rounds to a whole number, e.g. operation "{…}" with progress 42.6 prints "{…}
            // <Type> 43%". A null OperationId prints as an empty field.
            return string.Format("{0} {1} {2}%", OperationId, Type, Progress.ToString("F0"));
        }

        #endregion

        #region Properties

        public RequestId OperationId { get; set; }
        public AsyncOperationStateType Type { get; set; }
        public double Progress { get; set; }

        #endregion
    }
}
