/*
 * Event data for one received multicast datagram: the sender's endpoint and the bytes received.
 */
using System;
using System.Net;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections.Multicast
{
    public class MulticastArgs : EventArgs
    {
        public MulticastArgs(IPEndPoint remoteEndpoint, byte[] buffer)
        {
            RemoteEndpoint = remoteEndpoint;
            Buffer = buffer;
        }

        public IPEndPoint RemoteEndpoint { get; private set; }

        /// <summary>
        /// AsyncMulticastReceiver passes an array sized exactly to the datagram.
        /// </summary>
        public byte[] Buffer { get; private set; }
    }
}
