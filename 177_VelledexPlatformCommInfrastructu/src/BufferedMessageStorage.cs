/*
 * Wraps a batch message store so that inserts, status updates and deletes are queued as typed
 * items on a StorageQueueProcessor instead of being written at once, while reads go straight to
 * the wrapped store. When the queue reports a processed batch, the items that succeeded and asked
 * for notification are split by operation type. Each type is then announced through its own event,
 * carrying the list of affected message ids. The queue handler is attached in the constructor and
 * detached on disposal, before the base class handles its own disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public sealed class BufferedMessageStorage : CompositeResource, IMessageStorage
    {
        private readonly IBatchMessageStorage _storage;
        private readonly StorageQueueProcessor _storageQueue;

        public BufferedMessageStorage(IBatchMessageStorage storage)
            : base(storage)
        {
            _storage = storage;
            // The queue is built over the same store that GetMessages and GetHeaders query
            // directly, so both paths work on one underlying store.
            _storageQueue = new StorageQueueProcessor(_storage);
            _storageQueue.ItemsProcessed += StorageQueueOnItemsProcessed;

            Sync.FinishInitialization();
        }

        public event EventHandler<MessageIdsEventArgs> MessagesInserted;
        public event EventHandler<MessageIdsEventArgs> MessagesStatusUpdated;
        public event EventHandler<MessageIdsEventArgs> MessagesDeleted;

        public void Insert(IMessage message, bool raiseEvent = true)
        {
            _storageQueue.Enqueue(new StorageQueueItem(StorageQueueItemType.Insert, message, raiseEvent));
        }

        public void UpdateMessageStatus(string messageId, MessageStatus status)
        {
            // Status updates always ask for an event; unlike Insert and Delete there is no
            // raiseEvent parameter to turn it off.
            _storageQueue.Enqueue(new StorageQueueItem(StorageQueueItemType.StatusUpdate,
                                                       new UpdateStatusRequest {MessageId = messageId, Status = status},
                                                       true));
        }

        public void Delete(string messageId, bool raiseEvent = true)
        {
            _storageQueue.Enqueue(new StorageQueueItem(StorageQueueItemType.Delete, messageId, raiseEvent));
        }

        public IEnumerable<IMessage> GetMessages(IEnumerable<string> messageIds)
        {
            return _storage.GetMessages(messageIds);
        }

        public IEnumerable<MessageHeader> GetHeaders()
        {
            return _storage.GetHeaders();
        }

        protected override void HandleDisposing()
        {
            _storageQueue.ItemsProcessed -= StorageQueueOnItemsProcessed;
            base.HandleDisposing();
        }

        private void StorageQueueOnItemsProcessed(object sender,
                                                  QueueBatchProcessor<StorageQueueItem>.ItemsProcessedEventArgs args)
        {
            // Only items the queue marked as processed and that were enqueued with raiseEvent true
            // produce notifications. The Data casts below depend on the item type: an IMessage for
            // Insert, an UpdateStatusRequest for StatusUpdate and a bare id string for Delete,
            // matching what the public methods enqueue.
            var items = args.Items.Where(item => item.Processed && item.RaiseEvent).ToList();

            var insertedMessageIds =
                items.Where(r => r.Type == StorageQueueItemType.Insert).Select(
                    d => ((IMessage) d.Data).Header.Id).ToList();
            // Events fire in the order inserted, status updated, deleted, and a type with no
            // qualifying items raises nothing; for example a batch of two inserts and one delete
            // enqueued with raiseEvent false raises only MessagesInserted, with two ids.
            if (insertedMessageIds.Count > 0
                && MessagesInserted != null)
                MessagesInserted(this, new MessageIdsEventArgs(insertedMessageIds));

            var updatedMessageIds =
                items.Where(r => r.Type == StorageQueueItemType.StatusUpdate).Select(
                    d => ((UpdateStatusRequest) d.Data).MessageId).ToList();
            if (updatedMessageIds.Count > 0
                && MessagesStatusUpdated != null)
                MessagesStatusUpdated(this, new MessageIdsEventArgs(updatedMessageIds));

            var deletedMessageIds =
                items.Where(r => r.Type == StorageQueueItemType.Delete).Select(d => (string) d.Data).
                    ToList();
            if (deletedMessageIds.Count > 0
                && MessagesDeleted != null)
                MessagesDeleted(this, new MessageIdsEventArgs(deletedMessageIds));
        }
    }
}
