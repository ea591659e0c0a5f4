/*
 * Queue batch processor for messages that hands each processed batch to the batch store's
 * InsertIfNotExist in one call.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    using System;
    using System.Collections.Generic;

    using Velledex.Dragon.Utility;
    using Velledex.PlatformComm.Infrastructure.Messaging.Common;

    internal class InsertQueueProcessor : QueueBatchProcessor<IMessage>
    {
        private readonly IBatchMessageStorage _storage;

        public InsertQueueProcessor(IBatchMessageStorage storage)
        {
            // The store is required because every batch is written through it.
            if (storage == null)
                throw new ArgumentNullException("storage");

            _storage = storage;
        }

        protected override void Process(IEnumerable<IMessage> items)
        {
            _storage.InsertIfNotExist(items);
        }
    }
}
