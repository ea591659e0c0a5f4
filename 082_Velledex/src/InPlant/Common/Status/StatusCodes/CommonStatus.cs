namespace Velledex.InPlant.Common.Status.StatusCodes
{
    #region CommonStatus

    /// <summary>
    /// Provides the client the reason for an exception/error
    /// </summary>
    public enum CommonStatus
    {
        /// <summary>
        /// Used to identify that the status is not defined
        /// </summary>
        NotDefined,

        /// <summary>
        /// Identifies that the orchestrator has timed out and is not responding to the system's query
        /// </summary>
        NoResponseTimeout,

        /// <summary>
        /// Data type is not subscribable
        /// </summary>
        NotSubscribable,

        /// <summary>
        /// Subscription could not be find so unable to unsubscribe
        /// </summary>
        SubscriptionNotFound
    };

    #endregion CommonStatus
}
