namespace Velledex.InPlant.Services.Platform.PlatformDataTransferService
{
    /// <summary>
    /// List the available data transfer states.
    /// </summary>
    public enum DataTransferState
    {
        /// <summary>
        /// Transfer is in Initial state
        /// </summary>
        Initial,

        /// <summary>
        /// Transfer is running
        /// </summary>
        Transferring,

        /// <summary>
        /// Transfer is paused
        /// </summary>
        Paused,

        /// <summary>
        /// Transfer is canceled
        /// </summary>
        Cancelled,

        /// <summary>
        /// Transfer is complete
        /// </summary>
        Completed
    }
}
