/*
 * Wraps another object sender so that each Send runs while holding a lock taken from a QueuedLock,
 * while disposal, the disposed state and disposed-event handlers go straight to the wrapped
 * sender.
 */
using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    public class QueuedObjectSender : IObjectSender
    {
        private readonly IObjectSender _objectSender;
        private readonly QueuedLock _queuedLock;

        public QueuedObjectSender(IObjectSender objectSender)
            : this(objectSender, new QueuedLock())
        {
        }

        /// <summary>
        /// Passing the lock in lets several senders share one.
        /// </summary>
        public QueuedObjectSender(IObjectSender objectSender, QueuedLock queuedLock)
        {
            if (objectSender == null)
            {
                throw new ArgumentNullException("objectSender");
            }

            if (queuedLock == null)
            {
                throw new ArgumentNullException("queuedLock");
            }
            
            _objectSender = objectSender;
            _queuedLock = queuedLock;
        }

        public void Send(object instance)
        {
            // Disposing what Lock returns releases the lock, even if the wrapped Send throws.
            using (_queuedLock.Lock())
            {
                _objectSender.Send(instance);
            }
        }

        /// <summary>
        /// Dispose takes no lock, so it can run while a Send is in progress.
        /// </summary>
        public void Dispose()
        {
            _objectSender.Dispose();
        }

        public void SubscribeToDisposed(EventHandler handler)
        {
            _objectSender.SubscribeToDisposed(handler);
        }

        public bool IsDisposed
        {
            get { return _objectSender.IsDisposed; }
        }

        /// <summary>
        /// Handlers are added to and removed from the wrapped sender's event.
        /// </summary>
        event EventHandler IDisposableResource.Disposed
        {
            add { _objectSender.Disposed += value; }
            remove { _objectSender.Disposed -= value; }
        }
    }
}
