namespace Velledex.PlatformComm.Requests
{
    /// <summary>
    /// Returned from the file transfer; Status is always 0 in the code shown.
    /// </summary>
    public class TransferRequestToFileResult
    {
        public int Status { get; set; }
        public LargeMessageFileHeader LargeMessageFileHeader { get; set; }
    }

    /// <summary>
    /// Describes where a moved request file can be found on the target platform.
    /// </summary>
    public class LargeMessageFileHeader
    {
        public string SourcePlatformId { get; set; }
        public string SourceApplicationId { get; set; }
        public string DestinationDirectory { get; set; }
        public string LargeMessageFilename { get; set; }
    }
}
