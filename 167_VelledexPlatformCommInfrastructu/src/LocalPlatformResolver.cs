/*
 * Resolves any platform name to this machine's own addresses: every non-loopback IPv4 address of
 * the local host, each paired with the exchange port.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class LocalPlatformResolver : IPlatformResolver
    {
        /// <summary>
        /// platformName is not used; the result depends only on the local host entry and may be
        /// empty.
        /// </summary>
        public IEnumerable<IpEndPoint> ResolvePlatformIp(string platformName)
        {
            var platformIPAddresses = new List<IpEndPoint>();
            var hostName = Dns.GetHostName();
            var ipadresses = Dns.GetHostEntry(hostName);
            foreach (var address in ipadresses.AddressList)
            {
                if (!IPAddress.IsLoopback(new IPAddress(address.GetAddressBytes())) &&
                    address.AddressFamily == AddressFamily.InterNetwork)
                {
                    platformIPAddresses.Add(new IpEndPoint(address.ToString(), NetworkManager.ExchangePort));
                }
            }

            return platformIPAddresses;
        }
    }
}
