namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides all DORDANOR Request States.
    /// </summary>
    public enum DordanorRequestState
    {
        /// <summary>
        /// Initial request state
        /// </summary>
        Initial,

        /// <summary>
        /// Running request state
        /// </summary>
        Running,

        /// <summary>
        /// Paused request state
        /// </summary>
        Paused,

        /// <summary>
        /// Cancelled request state
        /// </summary>
        Cancelled,

        /// <summary>
        /// Completed request state
        /// </summary>
        Completed,

        /// <summary>
        /// Error request state
        /// </summary>
        Faulted,

        // Names the tasks report their progress under:

        /// <summary>In progress: running</summary>
        InProgress = Running,

        /// <summary>Progress: running</summary>
        Progress = Running,

        /// <summary>Processing: running</summary>
        Processing = Running,

        /// <summary>Executing request: running</summary>
        ExecutingRequest = Running,

        /// <summary>Complete: completed</summary>
        Complete = Completed,

        /// <summary>Executed and completed: completed</summary>
        ExecutedAndCompleted = Completed,

        /// <summary>Request completed: completed</summary>
        requestCompleted = Completed,

        /// <summary>Successful: completed</summary>
        Successful = Completed,

        /// <summary>End: completed</summary>
        End = Completed,

        /// <summary>Failed: faulted</summary>
        Failed = Faulted,

        /// <summary>Waiting for the request to start</summary>
        Pending = 100,

        /// <summary>Waiting for the service's response</summary>
        AwaitingResponse,

        /// <summary>One part done, the request goes on</summary>
        ExecutedButNotCompleted
    }
}
