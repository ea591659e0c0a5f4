/*
 * Serializable address and port pair returned by platform resolution.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    [Serializable]
    public class IpEndPoint
    {
        public string Address { get; private set; }
        public int Port { get; private set; }

        public IpEndPoint(string address, int port)
        {
            if (address == null)
                throw new ArgumentNullException("address");
            // Null and empty addresses throw different exception types; the null check runs first,
            // so this line only catches the empty string.
            if (String.IsNullOrEmpty(address))
                throw new ArgumentException("address");
            // Port 0 is accepted, and no upper bound is checked.
            if (port < 0)
                throw new ArgumentException("port");

            Port = port;
            Address = address;
        }
    }
}
