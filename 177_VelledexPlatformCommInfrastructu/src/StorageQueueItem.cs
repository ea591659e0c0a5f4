/*
 * Holds one queued storage operation, made of its kind, an untyped payload and whether to raise an
 * event. Processed is the only property that can change after construction, and it starts false.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    internal class StorageQueueItem
    {
        public StorageQueueItemType Type { get; private set; }

        public object Data { get; private set; }

        public bool Processed { get; set; }

        public bool RaiseEvent { get; private set; }

        public StorageQueueItem(StorageQueueItemType type, object data, bool raiseEvent)
        {
            Type = type;
            Data = data;
            RaiseEvent = raiseEvent;
            Processed = false;
        }
    }
}
