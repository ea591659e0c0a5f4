/*
 * Kinds of queued storage operation; StorageQueueProcessor ignores None items entirely.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    enum StorageQueueItemType
    {
        None,
        Insert,
        StatusUpdate,
        Delete
    }
}
