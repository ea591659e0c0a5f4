namespace Velledex.InPlant.Common.Status
{
    #region CommonStatus

    /// <summary>
    /// Lists the various types of statuses
    /// </summary>
    public enum StatusType
    {
        /// <summary>
        /// Status from class library
        /// </summary>
        Orchestrator,

        /// <summary>
        /// Status from server library
        /// </summary>
        External,

        /// <summary>
        /// Status from outside libraries that is within the solution
        /// </summary>
        Common,

        /// <summary>
        /// Type isn't known, should avoid using
        /// </summary>
        Unknown,

        /// <summary>
        /// Indicates the status message is coming from the DORDANOR project
        /// </summary>
        Dordanor,

        // Outcomes of a request, as the orchestrator, DORDANOR and FTU callers report them.
        Success,
        Successful,
        Error,
        Information,
        Failure,
        W,
        Connection,
        wsItemUpdated,
        W_UPDATE_STATUS_IS_NONE,
        Sent,
        Running,
        None,
        InProcess,
        Warn,
        Validate,
        Stopped,
        Completed,
        CompletedWithWarnings
    }

    #endregion CommonStatus
}
