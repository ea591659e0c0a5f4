/*
 * Sends one datagram to the multicast group from each local address, using a short-lived UDP
 * socket per address that is bound to an ephemeral port.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections.Multicast
{
    public class MulticastSender : Multicast
    {
        private readonly ILog _log = LogManager.Logger;

        public MulticastSender(INetworkState network)
            : base(network)
        {
        }

        public void Send(byte[] buffer)
        {
            foreach (var ip in Network.GetLocalIps())
            {
                try
                {
                    using (var client = new UdpClient(new IPEndPoint(ip, 0)))
                    {
                        JoinMulticastGroup(client.Client, ip);
                        client.Send(buffer, buffer.Length, new IPEndPoint(MulticastAddress, MulticastPort));

                        client.DropMulticastGroup(MulticastAddress);
                        client.Close();
                    }
                }
                catch (Exception error)
                {
                    // Failures are traced per address and the loop continues, so an unusable
                    // interface does not stop sending from the others.
                    _log.Trace("Multicast send from {0} error: {1}", ip, error);
                }
            }
        }
    }
}
