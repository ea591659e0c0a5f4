/*
 * Defines a network-state contract: an online flag, a change event, the local IP list, a
 * local-address test and a connection-type lookup for a socket.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
	using System.Collections.Generic;
	using System.Net;
	using System.Net.Sockets;
	using System;

	public interface INetworkState
	{
		bool IsOnline { get; }

		event EventHandler<NetworkStateChangedEventArgs> Changed;

		List<IPAddress> GetLocalIps();

		bool IsLocalAddress(IPAddress address);

		ConnectionType DetermineConnectionType(Socket socket);
	}
}
