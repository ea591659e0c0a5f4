/*
 * Writes a batch of queued status-change requests to IBatchMessageStorage with one
 * UpdateMessagesStatus call per distinct status instead of one per message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    internal class UpdateStatusQueueProcessor : QueueBatchProcessor<UpdateStatusRequest>
    {
        private readonly IBatchMessageStorage _storage;

        public UpdateStatusQueueProcessor(IBatchMessageStorage storage)
        {
            if(storage == null)
            {
                throw new ArgumentNullException("storage");
            }
            _storage = storage;
        }

        protected override void Process(IEnumerable<UpdateStatusRequest> items)
        {
            var itemsList = items.ToList();
            // Groups by status in order of first appearance: (A,S1),(B,S2),(C,S1) yields [A,C]
            // with S1, then [B] with S2. An empty batch makes no call.
            while(itemsList.Count > 0)
            {
                var status = itemsList.First().Status;
                var messageIds = itemsList.Where(r => r.Status == status).Select(r => r.MessageId).ToArray();

                itemsList.RemoveAll(r => r.Status == status);
                _storage.UpdateMessagesStatus(messageIds, status);
            }
        }
    }
}
