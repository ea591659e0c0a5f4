/*
 * Turns a host name or IPv4 address text into exchange-port endpoints for a platform. A literal
 * address is kept only when it is IPv4, not loopback, and answers an ICMP echo within two seconds.
 * Any other text is looked up in DNS, and its non-loopback IPv4 addresses are kept without
 * pinging. Ping runs through OpenNETCF on Windows CE and otherwise through the framework's Ping
 * type, whose members are found once by reflection in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using OpenNETCF.Net.NetworkInformation;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class DomainNamePlatformResolver : IPlatformResolver
    {
        private static readonly ConstructorInfo PingConstructorInfo;
        private static readonly MethodInfo SendMethodInfo;
        private static readonly PropertyInfo StatusPropertyInfo;

        /// <summary>
        /// On Windows CE the reflection fields stay null, and PingHost takes the OpenNETCF branch
        /// instead.
        /// </summary>
        static DomainNamePlatformResolver()
        {
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                // The framework's Ping types live in the same assembly as Uri, so that assembly is
                // searched by type name.
                var networkAssembly = typeof(Uri).Assembly;
                var pingType = networkAssembly.GetType("System.Net.NetworkInformation.Ping");
                PingConstructorInfo = pingType.GetConstructor(new Type[] { });
                SendMethodInfo = pingType.GetMethod("Send", new[] { typeof(IPAddress), typeof(int), typeof(byte[]) });
                
                var pingReplyType = networkAssembly.GetType("System.Net.NetworkInformation.PingReply");
                StatusPropertyInfo = pingReplyType.GetProperty("Status");
            }
        }

        public IEnumerable<IpEndPoint> ResolvePlatformIp(string hostNameOrAddress)
        {
            if (string.IsNullOrEmpty(hostNameOrAddress))
            {
                // Null or empty input throws here, before any parsing.
                throw new ArgumentException("platformName is nul or empty");
            }

            var addresses = new List<IPAddress>();
            try
            {
                // Parse throws FormatException for text that is not an address, which sends host
                // names to the DNS branch.
                var address = IPAddress.Parse(hostNameOrAddress);
                if (address.AddressFamily == AddressFamily.InterNetwork &&
                    !IPAddress.IsLoopback(address) && PingHost(address))
                {
                    addresses.Add(address);
                }
            }
            catch (FormatException)
            {
                try
                {
                    // A DNS failure raised as SocketException yields an empty result rather than
                    // an error.
                    addresses.AddRange(Dns.GetHostEntry(hostNameOrAddress).AddressList
                                         .Where(ip => ip.AddressFamily == AddressFamily.InterNetwork &&
                                                      !IPAddress.IsLoopback(ip)));
                }
                catch (SocketException)
                {
                }
            }

            // The projection is lazy: each enumeration builds new endpoint objects from the
            // collected list.
            return addresses.Select(ip => new IpEndPoint(ip.ToString(), NetworkManager.ExchangePort));
        }

        /// <summary>
        /// Returns true only for a Success status within the 2000 ms timeout; any exception yields
        /// false.
        /// </summary>
        private static bool PingHost(IPAddress ipAddress)
        {
            bool result = false;
            try
            {
                // Fixed four-byte echo payload.
                var buffer = new byte[] { 218, 218, 190, 190 };
                PingOptions options = new PingOptions();
                // DontFragment only takes effect on the Windows CE branch, because the reflected
                // Send overload takes no options.
                options.DontFragment = true;

                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    var reply = new Ping().Send(ipAddress, buffer, 2000, options);
                    result = reply.Status == IPStatus.Success;
                }
                else
                {
                    var ping = PingConstructorInfo.Invoke(new object[] { });
                    var reply = SendMethodInfo.Invoke(ping, new object[] { ipAddress, 2000, buffer });
                    result = (IPStatus)StatusPropertyInfo.GetValue(reply, null) == IPStatus.Success;
                }
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
