/*
 * Keeps messages in a RAM store while total memory stays within a threshold, and moves or diverts
 * them to a persistable store when it would not. Before an insert or read, current consumption is
 * compared with the threshold. If the new or requested data would cross it, messages are moved out
 * of RAM in header order, and how much was freed decides where a new message goes or how many
 * requested messages are returned. Updates and deletes go to both stores, and every read and
 * change of the two stores runs under one lock so that moves are not interleaved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public class HybridMessageStorage : DisposableResourceBase, IMessageStorage
    {
        private readonly IMemoryConsumption _memoryConsumption;
        private readonly int _memoryThreshold;
        private readonly IMessageStorage _ramStorage;
        private readonly IMessageStorage _persistableStorage;

        /// <summary>
        /// Guards both stores together; ThreadUnsafeMoveMessagesToSwap is only called while it is
        /// held.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Handlers are attached to both inner stores, so a subscriber is notified by whichever
        /// store performs the change.
        /// </summary>
        public event EventHandler<MessageIdsEventArgs> MessagesDeleted
        {
            add
            {
                _ramStorage.MessagesDeleted += value;
                _persistableStorage.MessagesDeleted += value;
            }
            remove
            {
                _ramStorage.MessagesDeleted -= value;
                _persistableStorage.MessagesDeleted -= value;
            }
        }

        public event EventHandler<MessageIdsEventArgs> MessagesInserted
        {
            add
            {
                _ramStorage.MessagesInserted += value;
                _persistableStorage.MessagesInserted += value;
            }
            remove
            {
                _ramStorage.MessagesInserted -= value;
                _persistableStorage.MessagesInserted -= value;
            }
        }

        public event EventHandler<MessageIdsEventArgs> MessagesStatusUpdated
        {
            add
            {
                _ramStorage.MessagesStatusUpdated += value;
                _persistableStorage.MessagesStatusUpdated += value;
            }
            remove
            {
                _ramStorage.MessagesStatusUpdated -= value;
                _persistableStorage.MessagesStatusUpdated -= value;
            }
        }

        public HybridMessageStorage(
            IMemoryConsumption memoryConsumption,
            int memoryThreshold,
            IMessageStorage ramStorage,
            IMessageStorage persistableStorage)
        {
            if (memoryConsumption == null)
                throw new ArgumentNullException("memoryConsumption");

            if (ramStorage == null)
                throw new ArgumentNullException("ramStorage");

            if (persistableStorage == null)
                throw new ArgumentNullException("persistableStorage");

            // Zero or negative thresholds are rejected, because every insert would then count as
            // over the limit.
            if (memoryThreshold <= 0)
                throw new ArgumentOutOfRangeException("persistableStorage", "The memory threshold must be greater than zero");

            _memoryConsumption = memoryConsumption;
            _memoryThreshold = memoryThreshold;
            _ramStorage = ramStorage;
            _persistableStorage = persistableStorage;

            Sync.FinishInitialization();
        }

        public void Insert(IMessage message, bool raiseEvent = true)
        {
            if (message == null)
                throw new ArgumentException("message");

            int memoryConsumption = _memoryConsumption.GetConsumedMemory();
            int bytesToFree;

            lock (_syncRoot)
            {
                bytesToFree = 0;
                // When memory is already over the limit, enough must be freed to get back to the
                // threshold and also fit the message: threshold 1000, use 1200 and a message of
                // 100 give 300. When memory is under the limit but the message would push it over,
                // only the message's size is needed: use 950 and a message of 100 give 100.
                if (memoryConsumption > _memoryThreshold)
                    bytesToFree = memoryConsumption - _memoryThreshold + message.Header.Size;
                else if (memoryConsumption + message.Header.Size > _memoryThreshold)
                    bytesToFree = message.Header.Size;


                if (bytesToFree <= 0)
                    _ramStorage.Insert(message, raiseEvent);
                else
                {
                    // If the move frees at least the needed amount, the message still goes to RAM;
                    // otherwise RAM could not be drained far enough and the message is written
                    // straight to the persistable store.
                    int bytesFreed = ThreadUnsafeMoveMessagesToSwap(bytesToFree);
                    if (bytesFreed >= bytesToFree)
                        _ramStorage.Insert(message, raiseEvent);
                    else
                        _persistableStorage.Insert(message, raiseEvent);
                }
            }
        }

        public IEnumerable<MessageHeader> GetHeaders()
        {
            IEnumerable<MessageHeader> result;

            lock (_syncRoot)
            {
                // Union is deferred, so the merged sequence is built from the two stores when the
                // caller enumerates it.
                result = _ramStorage.GetHeaders().Union(_persistableStorage.GetHeaders());
            }

            return result;
        }

        public IEnumerable<IMessage> GetMessages(IEnumerable<string> messageIds)
        {
            if (messageIds == null)
                throw new ArgumentException("messageIds");

            int memoryConsumption = _memoryConsumption.GetConsumedMemory();
            int requestedSize;
            int bytesToFree;

            IEnumerable<IMessage> result;

            lock (_syncRoot)
            {
                // Sums the sizes of the headers in either store whose id appears in messageIds;
                // unknown ids add nothing, so an empty or unknown list gives 0.
                requestedSize = _ramStorage.GetHeaders().Union(_persistableStorage.GetHeaders()).Where(
                    h => messageIds.Any(id => id == h.Id)).Sum(
                        h => h.Size);

                bytesToFree = 0;
                // Same sizing rule as Insert, with the total requested size in place of a single
                // message's size.
                if (memoryConsumption > _memoryThreshold)
                    bytesToFree = memoryConsumption - _memoryThreshold + requestedSize;
                else if (memoryConsumption + requestedSize > _memoryThreshold)
                    bytesToFree = requestedSize;

                if (bytesToFree <= 0)
                    result = _ramStorage.GetMessages(messageIds).Union(_persistableStorage.GetMessages(messageIds));
                else
                {
                    int bytesFreed = ThreadUnsafeMoveMessagesToSwap(bytesToFree);
                    if (bytesFreed >= bytesToFree)
                        result = _ramStorage.GetMessages(messageIds).Union(_persistableStorage.GetMessages(messageIds));
                    else
                    {
                        // Not enough could be freed, so only a leading run of the requested
                        // messages, taken in header order, is returned.
                        var requestedHeaders =
                            _ramStorage.GetHeaders().Union(_persistableStorage.GetHeaders()).Where(
                                h => messageIds.Any(id => id == h.Id));

                        var actualMessageIds = new List<string>();
                        int retrievedBytesCount = 0;
                        foreach (MessageHeader messageHeader in requestedHeaders)
                        {
                            // The check runs before adding, so the selection can exceed bytesFreed
                            // by one message: with 150 freed and sizes 100, 100, 100, the first
                            // two are taken and the third stops the loop.
                            if (retrievedBytesCount > bytesFreed)
                                break;

                            actualMessageIds.Add(messageHeader.Id);
                            retrievedBytesCount += messageHeader.Size;
                        }

                        result = _ramStorage.GetMessages(actualMessageIds).Union(
                            _persistableStorage.GetMessages(actualMessageIds));
                    }
                }
            }

            return result;
        }

        public void UpdateMessageStatus(string messageId, MessageStatus status)
        {
            if (messageId == null)
                throw new ArgumentException("messageId");

            lock (_syncRoot)
            {
                // The message may sit in either store, so the change is sent to both.
                _ramStorage.UpdateMessageStatus(messageId, status);
                _persistableStorage.UpdateMessageStatus(messageId, status);
            }
        }

        public void Delete(string messageId, bool raiseEvent = true)
        {
            if (messageId == null)
                throw new ArgumentException("messageId");

            lock (_syncRoot)
            {
                // As with status updates, both stores are asked to delete the id.
                _ramStorage.Delete(messageId, raiseEvent);
                _persistableStorage.Delete(messageId, raiseEvent);
            }
        }

        protected override void HandleDisposing()
        {
            // Both inner stores are disposed here, so this instance owns them.
            _ramStorage.Dispose();
            _persistableStorage.Dispose();
        }

        /// <summary>
        /// Walks RAM headers in the order the RAM store returns them, collecting ids until their
        /// sizes reach bytesToFree, so the total can overshoot: needing 150 with sizes 100 and 100
        /// frees 200. When RAM holds less than needed, the returned sum is smaller than
        /// bytesToFree, which callers treat as failing to make room.
        /// </summary>
        private int ThreadUnsafeMoveMessagesToSwap(int bytesToFree)
        {
            int freedBytes = 0;

            IEnumerable<MessageHeader> headers = _ramStorage.GetHeaders();
            var messageIdentifiers = new List<string>();

            foreach (var header in headers)
            {
                if (freedBytes >= bytesToFree)
                    break;

                messageIdentifiers.Add(header.Id);
                freedBytes += header.Size;
            }

            foreach (string id in messageIdentifiers)
            {
                // Each message is copied to the persistable store before it is removed from RAM,
                // both with raiseEvent false, so a move raises no insert or delete events.
                var message = _ramStorage.GetMessages(new[] { id }).Single();
                _persistableStorage.Insert(message, false);
                _ramStorage.Delete(id, false);
            }

            return freedBytes;
        }
    }
}
