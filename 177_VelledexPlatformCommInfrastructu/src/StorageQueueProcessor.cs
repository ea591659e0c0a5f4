/*
 * Applies a batch of queued storage operations in a fixed order: inserts, then status updates
 * grouped by status, then deletes, so a message inserted in the same batch exists before it is
 * updated or deleted. Inserts and status updates are flagged Processed once their calls return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    internal class StorageQueueProcessor : QueueBatchProcessor<StorageQueueItem>
    {
        private readonly IBatchMessageStorage _storage;

        public StorageQueueProcessor(IBatchMessageStorage storage)
        {
            if(storage == null)
            {
                throw new ArgumentNullException("storage");
            }
            _storage = storage;
        }

        protected override void Process(IEnumerable<StorageQueueItem> items)
        {
            // Materialized once because it is filtered several times below.
            var list = items.ToList();

            // Insert
            var insertMessages = list.Where(r => r.Type == StorageQueueItemType.Insert).Select(d => (IMessage) d.Data).ToList();
            // Called even with an empty list; all insert items are then flagged without any
            // per-message result.
            _storage.InsertIfNotExist(insertMessages);
            foreach(var item in list.Where(r => r.Type == StorageQueueItemType.Insert))
            {
                item.Processed = true;
            }

            // Update status 
            var statusUpdates = list.Where(r => r.Type == StorageQueueItemType.StatusUpdate).Select(d => (UpdateStatusRequest)d.Data).ToList();
            // One call per distinct status, in order of first appearance: (A,S1),(B,S2),(C,S1)
            // sends [A,C] with S1, then [B] with S2.
            while(statusUpdates.Count > 0)
            {

                var status = statusUpdates.First().Status;
                var messageIds = statusUpdates.Where(r => r.Status == status).Select(r => r.MessageId).ToArray();

                // RemoveAll always drops at least the first entry, so the loop ends.
                statusUpdates.RemoveAll(r => r.Status == status);
                _storage.UpdateMessagesStatus(messageIds, status);
            }
            foreach(var item in list.Where(r => r.Type == StorageQueueItemType.StatusUpdate))
            {
                item.Processed = true;
            }

            // Delete messages
            var deleteMessageIds = list.Where(r => r.Type == StorageQueueItemType.Delete).Select(d => (string)d.Data).ToList();
            var deleted = _storage.Delete(deleteMessageIds);
            // Delete items whose id storage did not return stay unprocessed.
            foreach(var item in list.Where(r => r.Type == StorageQueueItemType.Delete && deleted.Contains((string)r.Data)))
            {
                item.Processed = true;
            }
        }
    }
}
