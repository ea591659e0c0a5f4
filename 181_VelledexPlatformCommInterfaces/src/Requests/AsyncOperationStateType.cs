namespace Velledex.PlatformComm.Interfaces.Requests
{
    using System;

    /// <summary>
    /// Async Operation State Type
    /// </summary>
    [Serializable]
    public enum AsyncOperationStateType
    {
        /// <summary>
        /// The None: The asynchronous request was just started.
        /// </summary>
        None = 0,

        /// <summary>
        /// The In Progress: The asynchronous request is in the middle of its send process.
        /// </summary>
        InProgress,

        /// <summary>
        /// The Completed: The asynchronous request completed its send process.
        /// </summary>
        Completed,

        /// <summary>
        /// The Paused: The asynchronous request is paused.
        /// </summary>
        Paused,

        /// <summary>
        /// The Canceled: The asynchronous request is cancelled.
        /// </summary>
        Canceled,

        Failed,

        // Other names the senders and receivers use for the same states.
        Unknown = None,
        Running = InProgress,
        Normal = InProgress,
        Packaging = InProgress,
        Completing = InProgress,
        Succeeded = Completed,
        Cancelled = Canceled
    }
}
