/*
 * Opens one outgoing TCP connection to a fixed host and port each time the base class asks for
 * one. It wraps the socket in a TcpConnection whose type is chosen by the network state, and
 * counts consecutive failures.
 */
using System;
using System.Net.Sockets;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public sealed class OutgoingTcpConnectionManager : ConnectionManagerBase
	{		
		//attributes
		private readonly INetworkState _network;
        private readonly string _hostName;
        private readonly int _port;
        private readonly int _instantiateConnectionRetries;
		private int _retriesCount;

		//methods
		public OutgoingTcpConnectionManager(INetworkState network, string hostName, int port, int instantiateConnectionRetries = 0)
		{
            if (hostName == null)
            {
                throw new ArgumentNullException("hostName");
            }
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentException("hostName");
            }
            if (port < 1)
            {
                throw new ArgumentException("port");
            }

            _network = network;
            _hostName = hostName;
            _port = port;
		    _instantiateConnectionRetries = instantiateConnectionRetries;
		    _retriesCount = 0;

            // Called last, after every field that a connection attempt reads has been set.
            this.Sync.FinishInitialization();
		}        

		protected override Connection InstantiateConnection()
		{
		    TcpClient tcpClient = new TcpClient();
			try
			{
                // Connect blocks until it connects or fails; any exception goes to the catch,
                // which returns null instead of throwing.
                tcpClient.Connect(_hostName, _port);

                ConnectionType connectionType = _network.DetermineConnectionType(tcpClient.Client);
			    TcpConnection connection = new TcpConnection(tcpClient, connectionType, true);

			    // A success resets the counter, so only consecutive failures count.
			    _retriesCount = 0;

			    return connection;
			}
			catch (Exception)
			{
                if (tcpClient.Client != null)
                {
                    tcpClient.Client.Dispose();
                }

                // Zero means retry forever; otherwise, with 4 for example, the fourth failure in a
                // row disposes this manager.
                if (_instantiateConnectionRetries != 0)
                {
                    if (++_retriesCount == _instantiateConnectionRetries)
                    {
                        Dispose();
                    }
                }
			}

			return null;
		}
	}
}
