using System;
using System.Threading;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// A lock that is granted in the order it was asked for, so no waiting thread is overtaken.
    /// The thread that holds it may take it again; it is released when every Lock result taken by
    /// that thread is disposed.
    /// </summary>
    public class QueuedLock
    {
        private readonly object _sync = new object();
        private long _nextTicket;
        private long _currentTicket;
        private Thread _owner;
        private int _recursion;

        /// <summary>
        /// Waits for the lock; disposing the result releases it.
        /// </summary>
        public IDisposable Lock()
        {
            lock (_sync)
            {
                if (_owner != Thread.CurrentThread)
                {
                    var ticket = _nextTicket++;
                    while (ticket != _currentTicket)
                    {
                        Monitor.Wait(_sync);
                    }

                    _owner = Thread.CurrentThread;
                }

                _recursion++;
            }

            return new Releaser(this);
        }

        private void Unlock()
        {
            lock (_sync)
            {
                if (--_recursion > 0)
                {
                    return;
                }

                _owner = null;
                _currentTicket++;
                Monitor.PulseAll(_sync);
            }
        }

        private sealed class Releaser : IDisposable
        {
            private QueuedLock _queuedLock;

            public Releaser(QueuedLock queuedLock)
            {
                _queuedLock = queuedLock;
            }

            public void Dispose()
            {
                // A second Dispose does nothing, so one Lock call is released once.
                var queuedLock = Interlocked.Exchange(ref _queuedLock, null);
                if (queuedLock != null)
                {
                    queuedLock.Unlock();
                }
            }
        }
    }
}
