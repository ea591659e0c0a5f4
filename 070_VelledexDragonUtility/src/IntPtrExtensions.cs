using System;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Extension for IntPtr class.
    /// </summary>
    public static class IntPtrExtensions
    {
        /// <summary>
        /// The method computes a value by which the pointer is changed.
        /// </summary>
        /// <param name="ptr">The pointer.</param>
        /// <param name="value">The value by which the pointer is changed.</param>
        /// <returns>New pointer.</returns>
        public static IntPtr GetMovedBy(this IntPtr ptr, Int32 value)
        {
            // SizeOf gives the pointer width. ToInt32 is used only for 4-byte pointers, because on
            // 8-byte pointers it throws for values outside the Int32 range. Moving 0x1000 by -16
            // gives 0xFF0.
            if (Marshal.SizeOf(ptr) == 4)
                return new IntPtr(ptr.ToInt32() + value);
            if (Marshal.SizeOf(ptr) == 8)
                return new IntPtr(ptr.ToInt64() + value);
            
            throw new InvalidOperationException("Unknown architecture");
        }
    }
}
