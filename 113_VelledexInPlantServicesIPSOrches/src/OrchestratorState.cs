namespace Velledex.InPlant.Services.IPS.Orchestrator.Common
{
    /// <summary>
    /// The state of an orchestrator run, as its progress reports and its callers name it.
    /// </summary>
    public enum OrchestratorState
    {
        None,
        Initiating,
        Started,
        InProgress,
        ProcessingWorkItem,
        Waiting,
        Cancelling,
        Cancelled,
        Error,
        Errored,
        Failed,
        Done,
        Completed
    }

    /// <summary>
    /// The state of one work item, as progress reports name it.
    /// </summary>
    public enum OrchestratorWorkItemState
    {
        None,
        Cancelled
    }
}
