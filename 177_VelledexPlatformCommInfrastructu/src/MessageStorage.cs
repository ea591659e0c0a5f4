/*
 * Keeps newly inserted messages in an in-memory timed list in front of a wrapped IMessageStorage,
 * and writes each one to that storage when the list reports it expired or when this object is
 * disposed. _headers tracks every known message, whether it is cached or already stored, so
 * lookups check the cache first and fall back to the storage. All reads and writes of the two
 * lists happen under _sync. Events are raised after the lock is released and run on the thread
 * pool.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public class MessageStorage : DisposableResourceBase, IMessageStorage
    {
        private const int MessageTimeout = 5000;

        public event EventHandler<MessageIdsEventArgs> MessagesInserted;

        public event EventHandler<MessageIdsEventArgs> MessagesStatusUpdated;

        public event EventHandler<MessageIdsEventArgs> MessagesDeleted;

        private readonly object _sync = new object();

        private readonly IMessageStorage _storage;

        private readonly List<MessageHeader> _headers;

        private readonly TimeoutedListEx<IMessage> _messages;

        public MessageStorage(IMessageStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }

            _storage = storage;
            // Broadcast messages left in the wrapped storage are deleted before headers are
            // loaded, so they never appear in _headers.
            var broadcastMessageIdsToDelete = _storage.GetHeaders()
                    .Where(h => h.DeliveryType == MessageDeliveryType.Broadcast)
                    .Select(h => h.Id);
            foreach (var broadcastMessageId in broadcastMessageIdsToDelete)
            {
                _storage.Delete(broadcastMessageId, false);
            }

            _headers = new List<MessageHeader>(_storage.GetHeaders());
            // MessageTimeout is passed as the timeout of the cache, and MessageExpired moves items
            // out of it.
            _messages = new TimeoutedListEx<IMessage>(MessageTimeout);
            _messages.Expired += MessageExpired;

            Sync.FinishInitialization();
        }

        public void Insert(IMessage message, bool raiseEvent = true)
        {
            lock (_sync)
            {
                // The id must exist before the duplicate delete, because Delete looks messages up
                // by id.
                message.Header.EnsureIdExist();
                // Delete duplicated messages.
                Delete(message.Header.Id, false);
                _headers.Add(message.Header);
                _messages.Add(message);
            }

            // A replaced duplicate raises no Deleted event, because the delete above passes false;
            // only Inserted is raised.
            if (raiseEvent)
            {
                RaiseEvent(MessagesInserted, new MessageIdsEventArgs(message.Header.Id));
            }
        }

        public void UpdateMessageStatus(string messageId, MessageStatus status)
        {
            lock (_sync)
            {
                // An unknown id returns without writing and without raising MessagesStatusUpdated.
                var header = _headers.FirstOrDefault(h => h.Id == messageId);

                if (header == null)
                {
                    return;
                }
                
                header.Status = status;
                var message = _messages.FirstOrDefault(m => m.Header.Id == messageId);
                // A still-cached message is changed in memory only, and the wrapped storage
                // receives the new status when the message is flushed there.
                if (message != null)
                {
                    message.Header.Status = status;
                }
                else
                {
                    _storage.UpdateMessageStatus(messageId, status);
                }
            }

            RaiseEvent(MessagesStatusUpdated, new MessageIdsEventArgs(messageId));
        }

        public void Delete(string messageId, bool raiseEvent = true)
        {
            lock (_sync)
            {
                var header = _headers.FirstOrDefault(h => h.Id == messageId);

                if (header == null)
                {
                    return;
                }

                _headers.Remove(header);
                var message = _messages.FirstOrDefault(m => m.Header.Id == messageId);
                // A cached message is only dropped from the list, so it is never written to the
                // wrapped storage.
                if (message != null)
                {
                    _messages.Remove(message);
                }
                else
                {
                    _storage.Delete(messageId, false);
                }
            }

            if (raiseEvent)
            {
                RaiseEvent(MessagesDeleted, new MessageIdsEventArgs(messageId));
            }
        }

        public IEnumerable<IMessage> GetMessages(IEnumerable<string> messageIds)
        {
            var result = new List<IMessage>();
            int requestedMessages;

            lock (_sync)
            {
                // Ids that are not in _headers are not counted, so for them no message is
                // expected.
                requestedMessages = _headers.Count(h => messageIds.Contains(h.Id));
                result.AddRange(_messages.Where(m => messageIds.Contains(m.Header.Id)));
                // The wrapped storage is queried only when the cache could not supply every
                // requested message. Example: ids {a,b,c} are all known and only a is cached, so 1
                // < 3 and storage supplies b and c.
                if (result.Count < requestedMessages)
                {
                    result.AddRange(_storage.GetMessages(messageIds));
                }
                
                // If storage also returns a, the result holds 4 messages against 3 expected, and
                // the call throws.
                if (result.Count > requestedMessages)
                {
                    throw new InvalidOperationException(String.Format("Duplicate messages in the storage ({0}/{1})", result.Count, requestedMessages));
                }
            }

            return result;
        }

        public IEnumerable<MessageHeader> GetHeaders()
        {
            lock (_sync)
            {
                // A copy of the list is returned so callers can enumerate it outside the lock. The
                // header objects in it are still shared.
                return _headers.ToArray();
            }
        }

        private void MessageExpired(object sender, TimeoutedListEx<IMessage>.ExpiredEventArgs<IMessage> expiredEventArgs)
        {
            lock (_sync)
            {
                var expiredMessage = expiredEventArgs.ExpiredItem;
                // The message is written only if it was still in the cache, so a message removed
                // by Delete is not persisted.
                if (_messages.Remove(expiredMessage))
                {
                    _storage.Insert(expiredMessage, true);
                }
            }
        }

        protected override void HandleDisposing()
        {
            lock (_sync)
            {
                // Unsubscribing first keeps expiry callbacks from changing _messages while the
                // loop below walks and flushes it.
                _messages.Expired -= MessageExpired;
                foreach (var message in _messages)
                {
                    _storage.Insert(message, true);
                }
                _messages.Clear();
                _headers.Clear();
                // This object owns the wrapped storage and disposes it after the flush.
                _storage.Dispose();
            }
        }

        private void RaiseEvent(EventHandler<MessageIdsEventArgs> handler, MessageIdsEventArgs e)
        {
            var tempHandler = handler;
            if (tempHandler != null)
            {
                // Handlers run on a pool thread, so the caller does not wait for them, and
                // handlers of consecutive calls may run in any order.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    tempHandler(this, e);
                });
            }
        }
    }
}
