/*
 * Owns a block of unmanaged memory in the Marshal.AllocHGlobal heap and frees it when disposed or
 * finalized. The block can be filled from a managed array, taken over from an existing pointer, or
 * allocated uninitialized, and its address and size are exposed as read-only properties.
 */
using System;
using System.Runtime.InteropServices;

namespace EvreRex.Common
{
    #region "UnmanagedByteArray Class"

    internal class UnmanagedByteArray : IDisposable
    {
        #region "Class Members"

        private IntPtr m_ByteArray;
        private int m_nLength;
        private bool m_bDisposed;

        #endregion

        #region "Constructors / Destructor"

        public UnmanagedByteArray(Byte[] managedByteArray)
        {
            m_nLength = managedByteArray.Length;

            m_ByteArray = Marshal.AllocHGlobal(m_nLength);
            // Copies all m_nLength bytes, so the unmanaged block is an independent copy of the
            // input array.
            Marshal.Copy(managedByteArray, 0, m_ByteArray, m_nLength);

            m_bDisposed = false;
        }

        /// <summary>
        /// The pointer is taken over, not copied: Dispose releases it with FreeHGlobal, so it must
        /// come from AllocHGlobal and must not be freed anywhere else.
        /// </summary>
        public UnmanagedByteArray(IntPtr ptrToUnmanagedByteArray, int lengthOfUnmanagedByteArray)
        {
            m_ByteArray = ptrToUnmanagedByteArray;
            m_nLength = lengthOfUnmanagedByteArray;

            m_bDisposed = false;
        }

        public UnmanagedByteArray(int length)
        {
            // The new block is not zeroed, so its contents are undefined until they are written.
            m_ByteArray = Marshal.AllocHGlobal(length);
            m_nLength = length;

            m_bDisposed = false;
        }

        #endregion

        #region "IDisposable Members"

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                // Freed even when called from the finalizer, because the memory is unmanaged and
                // nothing else releases it; afterwards ByteArray reads IntPtr.Zero while Length
                // keeps its old value.
                Marshal.FreeHGlobal(m_ByteArray);
                m_ByteArray = IntPtr.Zero;
                m_bDisposed = true;
            }
        }

        /// <summary>
        /// Class finalizer
        /// </summary>
        ~UnmanagedByteArray()
        {
            Dispose(false);
        }

        #endregion

        #region "Properties"

        public IntPtr ByteArray
        {
            get { return m_ByteArray; }
        }

        public int Length
        {
            get { return m_nLength; }
        }

        #endregion
    }

    #endregion
}
