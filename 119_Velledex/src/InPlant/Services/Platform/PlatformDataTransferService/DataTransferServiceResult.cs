namespace Velledex.InPlant.Services.Platform.PlatformDataTransferService
{
    /// <summary>
    /// Data transfer service request result.
    /// </summary>
    public class DataTransferServiceResult
    {
        /// <summary>
        /// Data transfer operation Identifier.
        /// </summary>
        public string TransferId { get; set; }

        /// <summary>
        /// Type of the exception.
        /// </summary>
        public string ExceptionType { get; set; }

        /// <summary>
        /// Gets or sets the ExceptionMessage.
        /// </summary>
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Indicates whether data transfer operation was successful.
        /// </summary>
        public bool IsSuccessful { get; set; }
    }
}
