/*
 * Base for the multicast classes, holding the fixed group address and port, a logger and the
 * required network state, and joining a socket to the group on a chosen interface.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections.Multicast
{
    public abstract class Multicast
    {
        protected const int MulticastPort = 8088;
        protected readonly IPAddress MulticastAddress = IPAddress.Parse("224.0.0.2");
        protected readonly ILog Log = LogManager.Logger;
        protected readonly INetworkState Network;

        protected Multicast(INetworkState network)
        {
            if (network == null)
            {
                throw new ArgumentNullException("network");
            }

            Network = network;
        }

        public void JoinMulticastGroup(Socket client, IPAddress localAddress)
        {
            // Membership is added for the given local interface address, so each socket receives
            // the group's traffic arriving on that interface.
            var mCastOption = new MulticastOption(MulticastAddress, localAddress);
            client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, mCastOption);
        }
    }
}
