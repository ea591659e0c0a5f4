/*
 * Defines the status values carried by progress reports and whether a transfer copies or moves its
 * files.
 */
namespace Velledex.Dragon.FileTransferUtility.Plugin.Api
{
    public enum State
    {
        Initial,
        InProgress,
        Completed,
        Failed
    }

    public enum TransferType
    {
        Move,
        Copy
    }
}
