namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States
{
    /// <summary>
    /// State of a service request. The orchestrator service ends a request as Completed or Error.
    /// </summary>
    public enum ServiceRequestState
    {
        New,
        Pending,
        Started,
        InProgress,
        Waiting,
        NeedUserInput,
        Cancelling,
        Cancelled,
        Aborted,
        Completed,
        Complete,
        Success,
        Failed,
        Error
    }
}
