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
        Faulted
    }
}
