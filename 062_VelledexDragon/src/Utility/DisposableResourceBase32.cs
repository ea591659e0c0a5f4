/*
 * Rejects construction with PlatformNotSupportedException unless IntPtr is 4 bytes, so derived
 * resources exist only in 32-bit processes.
 */
using System;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility
{
    public abstract class DisposableResourceBase32 : DisposableResourceBase
    {
        protected DisposableResourceBase32()
        {
            if (Marshal.SizeOf(typeof(IntPtr)) != 4)
            {
                throw new PlatformNotSupportedException("This class can be used only in 32-bit process.");
            }
        }
    }
}
