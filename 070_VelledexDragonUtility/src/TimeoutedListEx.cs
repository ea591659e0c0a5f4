using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// A thread-safe list that raises Expired for each item once the timeout has passed since it
    /// was added. The item stays in the list; the handler decides whether to remove it. Expired is
    /// raised on a timer thread, outside the list's lock.
    /// </summary>
    public class TimeoutedListEx<T> : IEnumerable<T>
    {
        public class ExpiredEventArgs<TItem> : EventArgs
        {
            public ExpiredEventArgs(TItem expiredItem)
            {
                ExpiredItem = expiredItem;
            }

            public TItem ExpiredItem { get; private set; }
        }

        private sealed class Entry
        {
            public T Item;
            public Timer Timer;
        }

        private readonly object _sync = new object();
        private readonly List<Entry> _entries = new List<Entry>();
        private readonly int _timeout;

        /// <param name="timeout">Milliseconds from Add until the item expires.</param>
        public TimeoutedListEx(int timeout)
        {
            if (timeout < 0)
            {
                throw new ArgumentOutOfRangeException("timeout", "The timeout cannot be negative");
            }

            _timeout = timeout;
        }

        public event EventHandler<ExpiredEventArgs<T>> Expired;

        public int Count
        {
            get
            {
                lock (_sync)
                {
                    return _entries.Count;
                }
            }
        }

        public void Add(T item)
        {
            var entry = new Entry { Item = item };
            lock (_sync)
            {
                _entries.Add(entry);
                entry.Timer = new Timer(OnTimeout, entry, _timeout, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Removes the first equal item; false when there is none.
        /// </summary>
        public bool Remove(T item)
        {
            lock (_sync)
            {
                var index = _entries.FindIndex(e => EqualityComparer<T>.Default.Equals(e.Item, item));
                if (index < 0)
                {
                    return false;
                }

                _entries[index].Timer.Dispose();
                _entries.RemoveAt(index);
                return true;
            }
        }

        public void Clear()
        {
            lock (_sync)
            {
                foreach (var entry in _entries)
                {
                    entry.Timer.Dispose();
                }

                _entries.Clear();
            }
        }

        /// <summary>
        /// Enumerates a copy taken under the lock, so the list may change meanwhile.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (_sync)
            {
                return _entries.Select(e => e.Item).ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnTimeout(object state)
        {
            var entry = (Entry)state;
            lock (_sync)
            {
                if (!_entries.Contains(entry))
                {
                    return;
                }
            }

            var handler = Expired;
            if (handler == null)
            {
                return;
            }

            try
            {
                handler(this, new ExpiredEventArgs<T>(entry.Item));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("TimeoutedListEx: the Expired handler failed: {0}", ex));
            }
        }
    }
}
