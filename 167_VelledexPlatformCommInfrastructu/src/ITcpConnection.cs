/*
 * Extends IConnection with the remote and local IP endpoints of a TCP link.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    using System.Net;
    using System.Net.Sockets;

    public interface ITcpConnection : IConnection
    {
        IPEndPoint RemoteEndPoint { get; }

        IPEndPoint LocalEndPoint { get; }
    }
}
