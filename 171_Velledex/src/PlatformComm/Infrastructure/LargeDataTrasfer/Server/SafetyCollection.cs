/*
 * Wraps a List<T> so that Contains, Add and Remove each run under one private lock. A check
 * followed by an add is still two separate locks, so callers that need both together hold their
 * own lock.
 */
using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server
{
    internal class SafetyCollection<T>
    {
        private readonly object _lockObject = new object();
        /// <summary>
        /// Duplicates are allowed. Remove drops only the first match found by default equality.
        /// </summary>
        private readonly List<T> _objects = new List<T>();

        public bool Contains(T item)
        {
            lock (_lockObject)
            {
                return _objects.Contains(item);
            }
        }

        public void Add(T item)
        {
            lock (_lockObject)
            {
                _objects.Add(item);
            }
        }

        public void Remove(T item)
        {
            lock (_lockObject)
            {
                _objects.Remove(item);
            }
        }
    }
}
