/*
 * Wraps another broker so that every Send runs while holding the lock obtained from a shared
 * QueuedLock. Registration and unregistration pass straight to the inner broker without that lock.
 * Both dependencies are required at construction, and null for either throws
 * ArgumentNullException.
 */
using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public class QueuedMessageBroker : IMessageBroker
    {
        private readonly IMessageBroker _messageBroker;
        private readonly QueuedLock _incomingQueuedLock;

        public QueuedMessageBroker(IMessageBroker messageBroker, QueuedLock incomingQueuedLock)
        {
            if (messageBroker == null)
            {
                throw new ArgumentNullException("messageBroker");
            }

            if (incomingQueuedLock == null)
            {
                throw new ArgumentNullException("incomingQueuedLock");
            }
            
            _messageBroker = messageBroker;
            _incomingQueuedLock = incomingQueuedLock;
        }

        #region IMessageBroker Members

        public void Send(IMessage message)
        {
            // The using block releases the lock when the inner Send returns or throws, so a failed
            // send cannot leave the lock held.
            using (_incomingQueuedLock.Lock())
            {
                _messageBroker.Send(message);
            }
        }

        public void RegisterForMessageReceiving(string appId, MessageReceivedDelegate callback)
        {
            // Callbacks are registered with the inner broker directly, so registration is not
            // serialized by the lock.
            _messageBroker.RegisterForMessageReceiving(appId, callback);
        }

        public void UnregisterForMessageReceiving(string appId)
        {
            _messageBroker.UnregisterForMessageReceiving(appId);
        }

        public void RegisterForMessageDelivering(string appId, MessageDeliveredDelegate callback)
        {
            _messageBroker.RegisterForMessageDelivering(appId, callback);
        }

        public void UnregisterForMessageDelivering(string appId)
        {
            _messageBroker.UnregisterForMessageDelivering(appId);
        }

        #endregion
    }
}
