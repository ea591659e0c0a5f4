/*
 * Gives derived resources a guarded lifetime: a lock held from construction until
 * FinishInitialization, helpers that run code under that lock, deferred disposal requests, and a
 * Disposed event. Callers run code through the ISharedResource methods. These take the lock and
 * record the calling thread as owner. Afterwards they turn any disposal request raised inside the
 * delegate into a Dispose call, made once the lock is released. Dispose marks the object disposed
 * under the lock, then runs HandleDisposing and the Disposed handlers outside it. The creating
 * thread must call FinishInitialization once, or every other thread blocks on the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Velledex.Dragon.Utility.Log;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Defines Dispose design pattern
    /// </summary>
    public abstract class DisposableResourceBase : IDisposableResource, ISharedResource
    {
        // List of all events which must be executed on disposing
        private EventHandler _disposed;

        public static class Debug
        {
            // Time to respond on subscription. It needs to find disposing deadlock situations.
            public static readonly int SubscriptionDelay = 0;
        }

        // Explicit event implementation
        public event EventHandler Disposed
        {
            add
            {
                // Handlers are added without the lock: the loop combines the delegate with a
                // snapshot and retries until no other thread replaced the field in between.
                EventHandler _stub;
                EventHandler _local = _disposed;

                do
                {
                    _stub = _local;
                    _local = Interlocked.CompareExchange(ref _disposed, (EventHandler)Delegate.Combine(_stub, value), _stub);

                } while (_local != _stub);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove instead.
            remove
            {
                EventHandler _stub;
                EventHandler _local = _disposed;

                do
                {
                    _stub = _local;
                    _local = Interlocked.CompareExchange(ref _disposed, (EventHandler)Delegate.Remove(_stub, value), _stub);

                } while (_local != _stub);
            }
        }

        //Lock for synchronization of Disposing API
        private readonly object _syncRoot = new object();

        // Disposed flag
        private bool _isDisposed = false;

        // must Dispose Flag
        private bool _isDisposalRequested = false;


        //Object ownet OS threadId
        private int _ownerId;
        
        /// <summary>
        /// Constructor
        /// </summary>
        protected DisposableResourceBase()
        {
            // The lock is taken here and kept after the constructor returns; only
            // FinishInitialization releases it. Monitor is reentrant, so the creating thread can
            // still call every synchronized member meanwhile.
            Monitor.Enter(_syncRoot);
            _ownerId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Returns TRUE if object is disposing right now
        /// If disposing is in progress, object can't be used
        /// It is need for Dispose implementation
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    // Reading the flag under the lock blocks until initialization is finished and
                    // any running synchronized delegate completes.
                    Monitor.Enter(_syncRoot, ref lockTaken);
                    
                    _ownerId = Thread.CurrentThread.ManagedThreadId;
                    return _isDisposed;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_syncRoot);
                }
            }           
        }

        /// <summary>
        /// Holds the thread that most recently acquired the lock through one of these members, not
        /// necessarily the creator.
        /// </summary>
        public int OwnerId{get{return _ownerId;}}

        protected ISharedResource Sync{get { return this; }}

        /// <summary>
        /// Dispose Design Pattern impelementation
        /// </summary>
        public void Dispose()
        {
            var disposalRequired = false;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(_syncRoot, ref lockTaken);

                _ownerId = Thread.CurrentThread.ManagedThreadId;

                // The first call marks the object disposed. Later calls do nothing unless a
                // request is still pending.
                if (_isDisposed == false)
                {
                    _isDisposed = true;
                    disposalRequired = true;
                }

                // A pending request also triggers disposal even when _isDisposed is already set.
                // For example, ExecuteSynchronized runs RequestDisposing: ProcessDisposalRequest
                // sets _isDisposed but leaves the request flag, so this branch clears it and
                // HandleDisposing still runs exactly once.
                if (_isDisposalRequested)
                {
                    _isDisposalRequested = false;
                    disposalRequired = true;
                }

            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_syncRoot);
            }

            // Cleanup and handlers run after the lock is released, so they do not block other
            // threads waiting on the lock.
            if (disposalRequired)
            {
                HandleDisposing();
                OnDisposed();
            }
        }

        /// <summary>
        /// Subscribe to Disposed event
        /// Subscription should be executed in safe thread
        /// </summary>
        /// <param name="handler"></param>
        public void SubscribeToDisposed(EventHandler handler)
        {
            // Subscribing under the lock after the disposed check means a handler added here is
            // never added after Dispose has set the flag; instead ObjectDisposedException is
            // thrown.
            Sync.ExecuteEnsuringNotDisposed(() => Disposed += handler);
        }

        #region ISharedResource
        /// <summary>
        /// Must be called by the creating thread, which holds the lock since construction. It
        /// releases that hold and lets other threads in.
        /// </summary>
        void ISharedResource.FinishInitialization()
        {
            Monitor.Exit(_syncRoot);
        }

        /// <summary>
        /// Acquiring and releasing the lock only waits until initialization has finished, and
        /// records the caller as owner.
        /// </summary>
        void ISharedResource.EnsureInitialized()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_syncRoot, ref lockTaken);
                _ownerId = Thread.CurrentThread.ManagedThreadId;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_syncRoot);
            }
        }

        void ISharedResource.ExecuteSynchronized(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            bool disposalRequired;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_syncRoot, ref lockTaken);
                _ownerId = Thread.CurrentThread.ManagedThreadId;

                // If the delegate throws, the lock is released and no pending disposal request is
                // processed.
                action();
                disposalRequired = ProcessDisposalRequest();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_syncRoot);
            }

            // Disposal requested inside the delegate is carried out only here, outside the lock.
            if (disposalRequired)
                Dispose();
        }

        TResult ISharedResource.ExecuteSynchronized<TResult>(Func<TResult> func)
        {
            if (func == null)
                throw new ArgumentNullException("func");

            TResult result;
            bool disposalRequired;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(_syncRoot, ref lockTaken);
                _ownerId = Thread.CurrentThread.ManagedThreadId;

                result = func();
                disposalRequired = ProcessDisposalRequest();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_syncRoot);
            }

            if (disposalRequired)
                Dispose();

            return result;
        }

        void ISharedResource.ExecuteEnsuringNotDisposed(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            bool disposalRequired;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_syncRoot, ref lockTaken);
                _ownerId = Thread.CurrentThread.ManagedThreadId;

                // The disposed check and the delegate run under one lock hold, so Dispose cannot
                // set the flag between them.
                EnsureNotDisposed();
                action();
                disposalRequired = ProcessDisposalRequest();

            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_syncRoot);
            }

            if (disposalRequired)
                Dispose();
        }

        TResult ISharedResource.ExecuteEnsuringNotDisposed<TResult>(Func<TResult> func)
        {
            if (func == null)
                throw new ArgumentNullException("func");

            TResult result;
            bool disposalRequired;

            bool lockTaken = false;

            try
            {
                Monitor.Enter(_syncRoot, ref lockTaken);
                _ownerId = Thread.CurrentThread.ManagedThreadId;

                EnsureNotDisposed();
                result = func();
                disposalRequired = ProcessDisposalRequest();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_syncRoot);
            }

            if (disposalRequired)
                Dispose();

            return result;
        }

        /// <summary>
        /// Request to initiate disposing of the resource
        /// The call is permitted if Disposing is in progress
        /// </summary>
        void ISharedResource.RequestDisposing()
        {
            // TryEnter succeeds when the lock is free or already held by this thread, so the
            // exception is thrown only while another thread holds it. A request made after
            // disposal is ignored.
            if (Monitor.TryEnter(_syncRoot) == false) 
                throw new InvalidOperationException("The calling thread does not have the ownership of the resource");

            if (_isDisposed == false)
                _isDisposalRequested = true;

            Monitor.Exit(_syncRoot);
        }
        #endregion

        //Check Dispose request and condition
        private bool ProcessDisposalRequest()
        {
            // Marks the object disposed but leaves _isDisposalRequested set, which Dispose relies
            // on to still run cleanup. Callers must hold the lock.
            var result = false;
            if (_isDisposalRequested)
            {
                _isDisposed = true;
                result = true;
            }

            return result;
        }

        private void EnsureNotDisposed()
        {
            if (_isDisposed)
                throw new ObjectDisposedException(ToString());
        }

        /// <summary>
        /// Called on Object disposing.
        /// </summary>
        protected abstract void HandleDisposing();

        private void OnDisposed()
        {
            // A snapshot is invoked so concurrent add or remove cannot change the list mid-call. A
            // throwing handler stops the remaining handlers in the invocation list. The exception
            // is logged, not rethrown.
            var _local = _disposed;
            if (_local != null)
            {
                try
                {
                    _local(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    LogManager.Logger.Error("Exception on the Disposed event handling {0}", ex);
                }
            }
        }
    }
}
