/*
 * Walks parallel arrays of member names, values and types as one cursor, yielding a
 * SerializationEntry or its single parts for the current index. MoveNext advances the shared
 * index, and a boolean flag records whether the cursor sits on a valid item. Every accessor checks
 * that flag, so reading before the first MoveNext, after Reset, or after the end throws
 * InvalidOperationException.
 */
using System;
using System.Collections;
namespace TalraZo.System.Runtime.Serialization
{
    public sealed class SerializationInfoEnumerator : IEnumerator
    {
        /// <summary>
        /// True only while currentItem points at a valid entry; every accessor checks it.
        /// </summary>
        private bool current;
        int currentItem;
        object[] data;
        string[] members;
        /// <summary>
        /// Holds the index of the last valid item, not the item count.
        /// </summary>
        int count;
        Type[] types;

        internal SerializationInfoEnumerator(string[] members, object[] info, Type[] types, int count)
        {
            this.members = members;
            this.data = info;
            this.types = types;
            // Stores count minus one, so MoveNext can compare indexes directly. Example: count 3
            // stores 2, and MoveNext visits indexes 0, 1 and 2, then returns false. With count 0
            // it stores -1, so the first MoveNext returns false.
            this.count = count - 1;
            currentItem = -1;
        }

        public bool MoveNext()
        {
            // At the end the index stays on the last item, but current becomes false, so accessors
            // throw rather than return stale data.
            if (currentItem < count)
            {
                currentItem++;
                current = true;
            }
            else
            {
                current = false;
            }
            return current;
        }

        /// <summary>
        /// Returns to the position before the first item; MoveNext must be called again before any
        /// accessor.
        /// </summary>
        public void Reset()
        {
            currentItem = -1;
            current = false;
        }

        public SerializationEntry Current
        {
            get
            {
                if (!current)
                    throw new InvalidOperationException(AssemblyResources.InvOp_EnumOpCantHappen);
                return new SerializationEntry(members[currentItem],
                   data[currentItem], types[currentItem]);
            }
        }

        public string Name
        {
            get
            {
                if (!current)
                    throw new InvalidOperationException(AssemblyResources.InvOp_EnumOpCantHappen);
                return members[currentItem];
            }
        }

        public Type ObjectType
        {
            get
            {
                if (!current)
                    throw new InvalidOperationException(AssemblyResources.InvOp_EnumOpCantHappen);
                return types[currentItem];
            }
        }

        /// <summary>
        /// Nongeneric IEnumerator view; it boxes the same entry that the typed Current returns.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                if (!current)
                    throw new InvalidOperationException(AssemblyResources.InvOp_EnumOpCantHappen);
                return new SerializationEntry(members[currentItem],
                   data[currentItem], types[currentItem]);
            }
        }

        public Object Value
        {
            get
            {
                if (!current)
                    throw new InvalidOperationException(AssemblyResources.InvOp_EnumOpCantHappen);
                return data[currentItem];
            }
        }
    }
}
