/*
 * Carries one received packet's bytes to BytesReceived handlers; the constructor rejects null, so
 * Bytes is never null.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class BytesReceivedEventArgs : EventArgs
    {
        public byte[] Bytes { get; private set; }

        public BytesReceivedEventArgs(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            Bytes = bytes;
        }
    }
}
