/*
 * Wraps an equality delegate as an IEqualityComparer; every value hashes to 0, so hash-based
 * callers such as Distinct decide equality by the delegate alone.
 */
using System;
using System.Collections.Generic;

namespace Velledex.Dragon.Utility
{
    public class Comparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, Boolean> _comparer;

        public Comparer(Func<T, T, Boolean> comparer)
        {
            if (comparer == null) 
                throw new ArgumentNullException("comparer");
            _comparer = comparer;
        }

        public Boolean Equals(T x, T y)
        {
            return _comparer(x, y);
        }

        public Int32 GetHashCode(T obj)
        {
            return 0;
        }
    }
}
