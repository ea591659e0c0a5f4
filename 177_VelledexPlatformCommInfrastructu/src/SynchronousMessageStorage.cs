/*
 * Implements per-message storage on top of IBatchMessageStorage by wrapping each id or message in
 * a one-element array and calling the batch method directly on the caller's thread. After the
 * storage call returns, the matching event is queued to the thread pool, so handlers run later on
 * another thread and may see events in a different order than the operations happened. The batch
 * storage is also handed to the CompositeResource base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public class SynchronousMessageStorage : CompositeResource, IMessageStorage
    {
        public event EventHandler<MessageIdsEventArgs> MessagesInserted;
        public event EventHandler<MessageIdsEventArgs> MessagesStatusUpdated;
        public event EventHandler<MessageIdsEventArgs> MessagesDeleted;

        private readonly IBatchMessageStorage _batchMessageStorage;

        public SynchronousMessageStorage(IBatchMessageStorage batchMessageStorage)
            : base(batchMessageStorage)
        {
            _batchMessageStorage = batchMessageStorage;
        }

        public void Delete(string messageId, bool raiseEvent = true)
        {
            // Any() is true only if storage returned at least one id, so deleting an unknown id
            // raises no event.
            var deleted = _batchMessageStorage.Delete(new[] { messageId }).Any();

            if(raiseEvent)
            {
                if(deleted)
                    OnMessagesDeleted(new MessageIdsEventArgs(messageId));
            }
        }

        public IEnumerable<MessageHeader> GetHeaders()
        {
            return _batchMessageStorage.GetHeaders();
        }

        public IEnumerable<IMessage> GetMessages(IEnumerable<string> messageIds)
        {
            return _batchMessageStorage.GetMessages(messageIds);
        }

        public void Insert(IMessage message, bool raiseEvent = true)
        {
            _batchMessageStorage.InsertIfNotExist(new[] { message });

            // Raised whenever raiseEvent is true, whether or not the message was already stored.
            if(raiseEvent)
                OnMessagesInserted(new MessageIdsEventArgs(message.Header.Id));
        }

        public void UpdateMessageStatus(string messageId, MessageStatus status)
        {
            _batchMessageStorage.UpdateMessagesStatus(new[] { messageId }, status);
            // There is no raiseEvent switch here, so a status update always notifies.
            OnMessagesStatusUpdated(new MessageIdsEventArgs(messageId));
        }

        private void OnMessagesInserted(MessageIdsEventArgs e)
        {
            RaiseEvent(MessagesInserted, e);
        }

        private void OnMessagesStatusUpdated(MessageIdsEventArgs e)
        {
            RaiseEvent(MessagesStatusUpdated, e);
        }

        private void OnMessagesDeleted(MessageIdsEventArgs e)
        {
            RaiseEvent(MessagesDeleted, e);
        }

        /// <summary>
        /// Receives the event's delegate as a value, so subscribers added or removed after this
        /// call do not change who gets this notification.
        /// </summary>
        private void RaiseEvent(EventHandler<MessageIdsEventArgs> handler, MessageIdsEventArgs e)
        {
            //Do async notification. This is needed since the event consumers might invoke functions on this
            //sending thread while it is still holding a lock, thus there is a possibilities of a dead lock.
            ThreadPool.QueueUserWorkItem(o =>
                {
                    var tempHandler = handler;
                    if (tempHandler != null)
                    {
                        // An exception thrown by a handler is unhandled on a pool thread, which
                        // the runtime treats as fatal to the process.
                        tempHandler(this, e);
                    }
                });
        }
    }
}
