/*
 * Keeps one outgoing TCP connection manager for each resolved endpoint of each named platform, and
 * registers each one with a shared composite manager. RequestForConnection resolves the platform's
 * endpoints, then reconciles the platform's list: managers for endpoints that are no longer
 * resolved are removed and disposed, and new managers are created for new endpoints.
 * RequestForDisconnection tears down every manager of a platform. Disposal events from the
 * managers feed back into the same dictionary under the same lock, dropping the container and,
 * once a platform has none left, the platform entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{	
    public class OutTcpConManagersController : IConnectionEstablisher
    {        
		//attributes
        private const int InstantiateConnectionRetries = 4;

		private readonly INetworkState _network;
		private readonly IPlatformResolver _platformResolver;
		/// <summary>
		/// Maps a platform name to its managers; every read or write happens under a lock on this
		/// dictionary, including the reads and writes made from disposal callbacks.
		/// </summary>
		private readonly Dictionary<string, List<Container>> _platforms;
	    private readonly ICompositeConnectionManager _connectionManager;

		//methods
		public OutTcpConManagersController(INetworkState network, IPlatformResolver platformResolver, 
            ICompositeConnectionManager connectionManager)
		{                        
			if (network == null)
		    {
		        throw new ArgumentNullException("network");
		    }
            if (platformResolver == null)
            {
                throw new ArgumentNullException("platformResolver");
            }
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager");
            }

		    _network = network;
			_platformResolver = platformResolver;
			_platforms = new Dictionary<string, List<Container>>();
		    _connectionManager = connectionManager;
		}


		public void RequestForConnection(string platformName)
		{
		    if (platformName == null)
			{
				throw new ArgumentNullException("platformName");
			}            
            // Null was already rejected above, so this only catches the empty string.
            if (string.IsNullOrEmpty(platformName))
			{
				throw new ArgumentException("platformName");
			}

            IEnumerable<IpEndPoint> actualEndPoints = _platformResolver.ResolvePlatformIp(platformName);
            // Materialized once, so the endpoints are enumerated only once for the local-address
            // check and both reconcile passes.
            var actualEndPointList = actualEndPoints as List<IpEndPoint> ?? actualEndPoints.ToList();

            // If any resolved endpoint is a local address of this machine, the request returns
            // without touching the platform's existing managers; IPAddress.Parse throws
            // FormatException for an address that is not a literal IP.
            if (actualEndPointList.Any(ep => _network.IsLocalAddress(IPAddress.Parse(ep.Address))))
            {
                return;
            }

		    lock(_platforms)
			{			
				if (!_platforms.ContainsKey(platformName))
				{
					_platforms.Add(platformName, new List<Container>());
				}

                List<Container> connectionManagers = _platforms[platformName];

                RemoveManagers(connectionManagers, actualEndPointList);
                AddManagers(connectionManagers, actualEndPointList);                
			}
		}
        

		public void RequestForDisconnection(string platformName)
		{            
            lock (_platforms)
			{				
				// Unknown platform names are ignored, including names already dropped after their
				// last manager was disposed.
				if (!_platforms.ContainsKey(platformName))
				{
					return;
				}

                List<Container> connectionManagers = _platforms[platformName];
                // Iterates over a copy, so the loop stays valid if disposing a manager reaches
                // ConnectionManagerDisposed on this thread, which re-enters the lock and removes
                // its container from this same list.
                foreach (Container container in connectionManagers.ToList())
                {
                    _connectionManager.RemoveManager(container.Manager);
                    container.Manager.Dispose();
                }
                connectionManagers.Clear();
			}
		}       


        private void AddManagers(List<Container> managers, IEnumerable<IpEndPoint> actualEndPoints)
        {
            var toAdd = new List<Container>();

            foreach (IpEndPoint endpoint in actualEndPoints)
            {
                bool notExist = true;
                foreach (Container container in managers)
                {
                    // Endpoints match when both the address string and the port are equal.
                    if (container.Endpoint.Address.Equals(endpoint.Address) && container.Endpoint.Port == endpoint.Port)
                    {
                        notExist = false;
                        break;
                    }
                }

                if (notExist)
                {
                    OutgoingTcpConnectionManager connectionManager = new OutgoingTcpConnectionManager(_network, endpoint.Address, endpoint.Port, InstantiateConnectionRetries);
                    // Both subscriptions are made before the manager is published to the list or
                    // to the composite manager.
                    connectionManager.SubscribeToDisposed(ConnectionManagerDisposed);
                    connectionManager.ConnectionAvailable += ConnectionManagerConnectionAvailable;

                    toAdd.Add(new Container(endpoint, connectionManager));
                }
            }

            // Publishing waits until the scan over the resolved endpoints has finished.
            foreach (Container container in toAdd)
            {
                managers.Add(container);
                _connectionManager.AddManager(container.Manager);
            }
        }

        private void ConnectionManagerDisposed(object sender, EventArgs e)
        {
            var connectionManager = (IConnectionManager)sender;
            // Unsubscribing first means a second Disposed notification from this manager does
            // nothing here.
            connectionManager.Disposed -= ConnectionManagerDisposed;

            lock (_platforms)
            {
                // Enumerates a snapshot, because the platform entry may be removed inside the
                // loop; the search stops at the first platform that holds this manager.
                foreach (var kvp in _platforms.ToList())
                {
                    List<Container> managers = kvp.Value;

                    Container container = managers.SingleOrDefault(c => c.Manager == connectionManager);
                    if (container != null)
                    {
                        kvp.Value.Remove(container);
                        // A platform keeps its entry while it still has managers; emptying it
                        // removes the key, so a later RequestForConnection starts with a fresh
                        // list.
                        if (kvp.Value.Any())
                        {
                            break;
                        }

                        _platforms.Remove(kvp.Key);

                        break;
                    }
                }

                // The composite manager may already be disposed; that case is swallowed so the
                // callback can finish.
                try
                {
                    _connectionManager.RemoveManager(connectionManager);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void ConnectionManagerConnectionAvailable(object sender, ConnectionEventArgs e)
        {
            var connectionManager = (IConnectionManager)sender;
            // Only the first available connection is tracked; when that connection is disposed,
            // its manager is disposed too.
            connectionManager.ConnectionAvailable -= ConnectionManagerConnectionAvailable;

            e.Connection.SubscribeToDisposed((o, args) =>
                {
                    connectionManager.Dispose();
                });
        }             

        /// <summary>
        /// Any container whose endpoint is absent from the resolved list is removed from the list,
        /// unregistered from the composite manager and disposed; an empty resolved list removes
        /// them all.
        /// </summary>
        private void RemoveManagers(List<Container> managers, List<IpEndPoint> actualEndPoints)
		{
            var toRemove = new List<Container>();

            foreach (Container container in managers)
            {
                bool notExist = true;
                foreach (IpEndPoint endpoint in actualEndPoints)
                {
                    if (container.Endpoint.Address.Equals(endpoint.Address) && container.Endpoint.Port == endpoint.Port)
                    {
                        notExist = false;
                        break;
                    }
                }

                if (notExist)
                {
                    toRemove.Add(container);
                }
            }

            foreach (Container container in toRemove)
            {
                managers.Remove(container);
                _connectionManager.RemoveManager(container.Manager);
                container.Manager.Dispose();
            }
		}

		/// <summary>
		/// Pairs a manager with the endpoint it was created for, so reconciliation can compare by
		/// endpoint and the disposal lookup can search by manager.
		/// </summary>
		private class Container
		{
		    public Container(IpEndPoint endpoint, OutgoingTcpConnectionManager manager)
		    {
		        Endpoint = endpoint;
		        Manager = manager;
		    }

            public IpEndPoint Endpoint { get; private set; }
            public OutgoingTcpConnectionManager Manager { get; private set; }
		}
	}
}
