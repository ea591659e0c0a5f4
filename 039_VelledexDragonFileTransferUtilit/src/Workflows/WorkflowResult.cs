namespace Velledex.Dragon.FileTransferUtility.App.Api.Workflows
{
    /// <summary>
    /// Represents result of workflow running.
    /// </summary>
    public enum WorkflowResult
    {
        /// <summary>
        /// Values start at 1, so the default 0 is never a valid result.
        /// </summary>
        Cancelled = 1,
        Completed = 2,
        Failed = 3
    }
}
