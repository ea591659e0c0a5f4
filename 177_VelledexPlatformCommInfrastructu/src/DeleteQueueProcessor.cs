/*
 * Queue batch processor for message ids that hands each processed batch to the batch store's
 * Delete in a single call.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    using System;
    using System.Collections.Generic;

    using Velledex.Dragon.Utility;
    using Velledex.PlatformComm.Infrastructure.Messaging.Common;

    internal class DeleteQueueProcessor : QueueBatchProcessor<string>
    {
        private readonly IBatchMessageStorage _storage;

        public DeleteQueueProcessor(IBatchMessageStorage storage)
        {
            // The store is required because Process uses it for every batch.
            if (storage == null)
                throw new ArgumentNullException("storage");
            _storage = storage;
        }

        protected override void Process(IEnumerable<string> items)
        {
            _storage.Delete(items);
        }
    }
}
