namespace Velledex.PlatformComm.Requests
{
    /// <summary>
    /// Status of a result written to a large message file.
    /// </summary>
    public enum TransferResultToFileStatus
    {
        Success = 0
    }
}
