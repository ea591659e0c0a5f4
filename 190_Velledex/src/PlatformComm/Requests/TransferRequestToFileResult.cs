/*
 * Holds the status and file header that TransferRequestToFile returns.
 */
namespace Velledex.PlatformComm.Requests
{
    public class TransferRequestToFileResult
    {
        public int Status { get; set; }
        public LargeMessageFileHeader LargeMessageFileHeader { get; set; }
    }
}
