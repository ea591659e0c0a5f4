// Stand-in for OpenNETCF.Net.NetworkInformation.NetworkInterface of the OpenNETCF library (the
// network adapters of a Compact Framework device), used by NetworkState (167). It hands on to the
// framework's System.Net.NetworkInformation.NetworkInterface.
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace OpenNETCF.Net.NetworkInformation
{
    public class NetworkInterface
    {
        private readonly System.Net.NetworkInformation.NetworkInterface _networkInterface;

        private NetworkInterface(System.Net.NetworkInformation.NetworkInterface networkInterface)
        {
            _networkInterface = networkInterface;
        }

        public static NetworkInterface[] GetAllNetworkInterfaces()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => new NetworkInterface(n)).ToArray();
        }

        public string Name
        {
            get { return _networkInterface.Name; }
        }

        public string Description
        {
            get { return _networkInterface.Description; }
        }

        public NetworkInterfaceType NetworkInterfaceType
        {
            get { return (NetworkInterfaceType)_networkInterface.NetworkInterfaceType; }
        }

        /// <summary>
        /// The subnet mask of the adapter's first IPv4 address, or IPAddress.None without one.
        /// </summary>
        public IPAddress CurrentSubnetMask
        {
            get
            {
                var address = _networkInterface.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork && a.IPv4Mask != null);
                return address == null ? IPAddress.None : address.IPv4Mask;
            }
        }

        public System.Net.NetworkInformation.IPInterfaceProperties GetIPProperties()
        {
            return _networkInterface.GetIPProperties();
        }
    }
}
