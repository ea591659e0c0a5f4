namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    using Velledex.PlatformComm.Interfaces.Requests;

    /// <summary>
    /// Large Data Transfer Status Interface
    /// </summary>
    public interface ILargeDataTransferStatus
    {
        /// <summary>
        /// Gets large data transfer status
        /// </summary>
        /// <param name="requestSpec">Request details</param>
        /// <returns>LDT Status</returns>
        StatusTopicResult GetStatus(
                        RequestSpecifier<StatusTopicData> requestSpec);
    }
}
