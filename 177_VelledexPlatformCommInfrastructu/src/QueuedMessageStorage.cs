/*
 * Wraps another IMessageStorage to give messages per-platform FIFO ordering. Insert stamps each
 * message that leaves the current platform with the next order id for its destination server.
 * GetHeaders groups the stored headers into queues and flags the lowest order id of each queue as
 * its head. All other members forward to the wrapped storage, most of them under _syncRoot, so
 * order-id assignment and header scans do not interleave.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public class QueuedMessageStorage : IMessageStorage
    {
        private readonly IMessageStorage _storage;

        private readonly string _currentPlatform;

        // Outgoing messages ordering
        // Key - destination platform, Value - last used order id
        private readonly Dictionary<string, int> _outgoingOrderIds;

        private readonly object _syncRoot = new object();

        public QueuedMessageStorage(IMessageStorage storage, string currentPlatform)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }

            if (currentPlatform == null)
            {
                throw new ArgumentNullException("currentPlatform");
            }

            _storage = storage;
            _currentPlatform = currentPlatform;
            // Seeds each destination's counter with the highest OrderId among all stored headers
            // addressed to that server, so numbering continues across restarts.
            _outgoingOrderIds = storage.GetHeaders()
                .GroupBy(h => h.DestinationAddress.Server)
                .ToDictionary(g => g.Key, g => g.Max(h => h.OrderId));
        }

        #region IMessageStorage Members

        event EventHandler<MessageIdsEventArgs> IMessageStorage.MessagesInserted
        {
            // Handlers attach straight to the wrapped storage, so the sender they see is whatever
            // that storage passes.
            add { _storage.MessagesInserted += value; }
            remove { _storage.MessagesInserted -= value; }
        }

        event EventHandler<MessageIdsEventArgs> IMessageStorage.MessagesStatusUpdated
        {
            add { _storage.MessagesStatusUpdated += value; }
            remove { _storage.MessagesStatusUpdated -= value; }
        }

        event EventHandler<MessageIdsEventArgs> IMessageStorage.MessagesDeleted
        {
            add { _storage.MessagesDeleted += value; }
            remove { _storage.MessagesDeleted -= value; }
        }

        public void Insert(IMessage message, bool raiseEvent = true)
        {
            lock (_syncRoot)
            {
                // Only messages whose source server matches the current platform under Cmp get an
                // order id. Other messages keep the OrderId they arrived with.
                if (message.Header.SourceAddress.Server.Cmp(_currentPlatform))
                {
                    var destinationPlatform = message.Header.DestinationAddress.Server;
                    int orderId;
                    // Example: the last id used for destination B is 7, so the message gets 8. For
                    // a destination not seen yet, TryGetValue leaves orderId at 0, so the first
                    // message to it gets 0.
                    if (_outgoingOrderIds.TryGetValue(destinationPlatform, out orderId))
                    {
                        orderId++;
                    }
                    message.Header.OrderId = orderId;
                    _outgoingOrderIds[destinationPlatform] = orderId;
                }

                // The order id is set and stored while the lock is held, so two concurrent inserts
                // to the same destination cannot get the same number.
                _storage.Insert(message, raiseEvent);
            }
        }

        public void UpdateMessageStatus(string messageId, MessageStatus status)
        {
            lock (_syncRoot)
            {
                _storage.UpdateMessageStatus(messageId, status);
            }
        }

        public void Delete(string messageId, bool raiseEvent = true)
        {
            lock (_syncRoot)
            {
                _storage.Delete(messageId, raiseEvent);
            }
        }

        public IEnumerable<IMessage> GetMessages(IEnumerable<string> messageIds)
        {
            lock (_syncRoot)
            {
                return _storage.GetMessages(messageIds);
            }
        }

        public IEnumerable<MessageHeader> GetHeaders()
        {
            // There are three queue maps, each keyed by the other party's server and holding the
            // lowest-OrderId header seen so far. Outgoing queues are keyed by receiver, while
            // incoming and pass-through queues are keyed by sender.
            var incomingFifoFirstMessages = new Dictionary<string, MessageHeader>();
            var outgoingFifoFirstMessages = new Dictionary<string, MessageHeader>();
            var fifoFirstMessages = new Dictionary<string, MessageHeader>();
            lock (_syncRoot)
            {
                var allHeaders = _storage.GetHeaders().ToList();
                foreach (var h in allHeaders)
                {
                    var senderId = h.SourceAddress.Server;
                    var receiverId = h.DestinationAddress.Server;
                    if (senderId.Cmp(_currentPlatform))
                    {
                        MessageHeader firstQueuedMessage;
                        if (outgoingFifoFirstMessages.TryGetValue(receiverId, out firstQueuedMessage))
                        {
                            // The comparison is strict, so when two headers tie on OrderId the one
                            // met first stays the head. Outgoing headers count no matter what
                            // their status is.
                            if (firstQueuedMessage.OrderId > h.OrderId)
                            {
                                outgoingFifoFirstMessages[receiverId] = h;
                            }
                        }
                        else
                        {
                            outgoingFifoFirstMessages.Add(receiverId, h);
                        }
                        continue;
                    }
                    // Incoming headers that are not Received are skipped entirely, so they never
                    // become a queue head.
                    if (receiverId.Cmp(_currentPlatform))
                    {
                        // If Received - it needs processing or delete
                        if (h.Status == MessageStatus.Received)
                        {
                            MessageHeader firstQueuedMessage;
                            if (incomingFifoFirstMessages.TryGetValue(senderId, out firstQueuedMessage))
                            {
                                if (firstQueuedMessage.OrderId > h.OrderId)
                                {
                                    incomingFifoFirstMessages[senderId] = h;
                                }
                            }
                            else
                            {
                                incomingFifoFirstMessages.Add(senderId, h);
                            }
                        }
                        continue;
                    }

                    // Headers that neither come from nor go to this platform are queued by sender
                    // until they are Delivered.
                    if (h.Status != MessageStatus.Delivered)
                    {
                        MessageHeader firstQueuedMessage;
                        if (fifoFirstMessages.TryGetValue(senderId, out firstQueuedMessage))
                        {
                            if (firstQueuedMessage.OrderId > h.OrderId)
                            {
                                fifoFirstMessages[senderId] = h;
                            }
                        }
                        else
                        {
                            fifoFirstMessages.Add(senderId, h);
                        }
                    }
                }

                var result = new List<MessageHeader>();
                foreach (var header in allHeaders)
                {
                    // Example: outgoing headers to B have OrderIds 3, 5 and 4, so only the header
                    // with 3 is marked. Each header matching any map value goes out as a clone.
                    if (outgoingFifoFirstMessages.ContainsValue(header) ||
                        incomingFifoFirstMessages.ContainsValue(header) ||
                        fifoFirstMessages.ContainsValue(header))
                    {
                        var headerClone = (MessageHeader)header.Clone();
                        // Marking a clone leaves the header objects of the wrapped storage
                        // untouched. The result keeps the storage's order.
                        headerClone.IsQueueHead = true;
                        result.Add(headerClone);
                    }
                    else
                    {
                        result.Add(header);
                    }
                }

                return result;
            }
        }

        #endregion

        #region IDisposableResource Members

        public void Dispose()
        {
            // Disposing this wrapper disposes the wrapped storage. This wrapper keeps no other
            // resource to release.
            _storage.Dispose();
        }

        public void SubscribeToDisposed(EventHandler handler)
        {
            _storage.SubscribeToDisposed(handler);
        }

        public bool IsDisposed
        {
            get { return _storage.IsDisposed; }
        }

        event EventHandler IDisposableResource.Disposed
        {
            add { _storage.Disposed += value; }
            remove { _storage.Disposed -= value; }
        }

        #endregion
    }
}
