/*
 * Holds disposable resources in a list and exposes them as ICollection<T>, running each member
 * through Sync.ExecuteEnsuringNotDisposed so calls fail once the collection is disposed. Disposing
 * the collection disposes every resource it still holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Velledex.Dragon.Utility
{
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "This class must be an exception to the rule. It works like collection except that there are dispose restrictions.")]
    public sealed class DisposableResourceCollection<T> : DisposableResourceBase, ICollection<T>
        where T : IDisposableResource
    {
        /// <summary>
        /// Keeps insertion order and accepts duplicates; an item added twice is disposed twice when
        /// the collection is disposed, and Remove drops only its first occurrence.
        /// </summary>
        private readonly List<T> _resources = new List<T>();

        public DisposableResourceCollection()
        {
            Sync.FinishInitialization();
        }

        public Int32 Count
        {
            get { return Sync.ExecuteEnsuringNotDisposed(() => _resources.Count); }
        }

        public Boolean IsReadOnly
        {
            get { return Sync.ExecuteEnsuringNotDisposed(() => (_resources as ICollection<T>).IsReadOnly); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Only obtaining the enumerator is guarded; the iteration that follows runs outside
            // Sync, and List<T>'s enumerator throws if the list changes during it.
            return Sync.ExecuteEnsuringNotDisposed(_resources.GetEnumerator);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            Sync.ExecuteEnsuringNotDisposed(() => _resources.Add(item));
        }

        public void Clear()
        {
            Sync.ExecuteEnsuringNotDisposed(() => _resources.Clear());
        }

        public Boolean Contains(T item)
        {
            return Sync.ExecuteEnsuringNotDisposed(() => _resources.Contains(item));
        }

        public void CopyTo(T[] array, Int32 arrayIndex)
        {
            Sync.ExecuteEnsuringNotDisposed(() => _resources.CopyTo(array, arrayIndex));
        }

        public Boolean Remove(T item)
        {
            return Sync.ExecuteEnsuringNotDisposed(() => _resources.Remove(item));
        }

        protected override void HandleDisposing()
        {
            // Copies and empties the list before disposing, so the collection is already empty
            // while the resources' Dispose calls run; an exception from one of them stops the
            // rest.
            var tempResources = _resources.ToList();
            _resources.Clear();
            tempResources.ForEach(r => r.Dispose());
        }
    }
}
