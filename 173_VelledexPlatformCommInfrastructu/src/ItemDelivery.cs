/*
 * Tracks one item's delivery through its states: not started, started with an optional timeout,
 * delivered, or failed. Start stamps the creation time and timeout, End stamps the delivery time,
 * and Fail sets a flag. None of these checks the others, so each can be called in any order. Every
 * field is read and written under one private lock, so callers on different threads see consistent
 * values.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public class ItemDelivery<T>
    {
        private readonly object _syncRoot = new object();
        private int _timeout;
        private DateTime _creationTime;
        private DateTime _deliveryTime;
        private bool _isFailed;

        public ItemDelivery(T item)
        {
            Item = item;
            // DateTime.MinValue is the not-set marker that IsStarted and IsDelivered test against.
            _creationTime = DateTime.MinValue;
            _deliveryTime = DateTime.MinValue;
        }

        public T Item { get; private set; }

        public DateTime CreationTime
        {
            get
            {
                lock (_syncRoot)
                {
                    return _creationTime;
                }
            }
        }

        public DateTime DeliveryTime
        {
            get
            {
                lock (_syncRoot)
                {
                    return _deliveryTime;
                }
            }
        }

        public bool IsStarted
        {
            get
            {
                lock (_syncRoot)
                {
                    return _creationTime != DateTime.MinValue;
                }
            }
        }

        public bool IsDelivered
        {
            get
            {
                lock (_syncRoot)
                {
                    return _deliveryTime != DateTime.MinValue;
                }
            }
        }

        public bool IsTimeoutExpired
        {
            get
            {
                var result = false;

                lock (_syncRoot)
                {
                     // A timeout of 0 never expires, whether it is the value before Start or was
                     // passed as Start(0). For example, after Start(5000) this turns true once
                     // more than 5000 ms have passed by the local clock.
                     if (_timeout != 0)
                     {
                         if ((DateTime.Now - CreationTime).TotalMilliseconds > _timeout)
                         {
                             result = true;
                         }
                     }
                }

                return result;
            }
        }

        public bool IsFailed
        {
            get
            {
                lock (_syncRoot)
                {
                    return _isFailed;
                }
            }
        }

        /// <summary>
        /// The timeout is in milliseconds and must be zero or more. Calling Start again restarts
        /// the clock with the new timeout.
        /// </summary>
        public void Start(int timeout)
        {
            if (timeout < 0)
            {
                throw new ArgumentOutOfRangeException("timeout", "The timeout cannot be negative");
            }

            lock (_syncRoot)
            {
                _timeout = timeout;
                _creationTime = DateTime.Now;
            }
        }

        public void End()
        {
            lock(_syncRoot)
            {
                _deliveryTime = DateTime.Now;
            }
        }

        public void Fail()
        {
            lock (_syncRoot)
            {
                _isFailed = true;
            }
        }
    }
}
