namespace Velledex.InPlant.Services.Platform.PlatformDataTransferService
{
    /// <summary>
    /// Transfer progress result to be reported to the caller
    /// </summary>
    public class TransferProgressResult
    {
        /// <summary>
        /// Gets or sets the PercentCompleted.
        /// Data transfer completion percentage.
        /// </summary>
        public double PercentCompleted { get; set; }

        /// <summary>
        /// Gets or sets the TransferState.
        /// Current data transfer state
        /// </summary>
        public DataTransferState TransferState { get; set; }

        /// <summary>
        /// Gets or sets the TransferMessage.
        /// Message associated with the current data transfer operation
        /// </summary>
        public string TransferMessage { get; set; }
    }
}
