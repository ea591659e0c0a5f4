namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    /// <summary>
    /// Undefined is the default value of a new field.
    /// </summary>
    public enum TransferringState
    {
        Undefined,
        Preparing,
        Copying,
        Done
    }
}
