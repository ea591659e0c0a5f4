/*
 * Undefined is value 0, so an unset field reads as Undefined.
 */
namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    public enum TransferringStateCopyStages
    {
        Undefined,
        Preparing,
        Copying,
        Done
    }
}
