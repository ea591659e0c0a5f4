/*
 * Combines several connection managers into one source of TCP connections and keeps at most one
 * live connection per remote IP address. Each added manager's ConnectionAvailable is routed into
 * AddConnection. AddConnection records the connection in a table keyed by the remote address text;
 * when a live one already exists for that address, it keeps one of the two by comparing port sums
 * and disposes the other on a pool thread. Only kept connections are passed on to this object's
 * subscribers. A recorded connection's Disposed event removes it from the table, and if the
 * connection requests it, a background thread tries up to three times to open a fresh outgoing
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public sealed class CompositeTcpConnectionManager : DisposableResourceBase, IConnectionManager, ICompositeConnectionManager
    {
        /// <summary>
        /// Milliseconds slept before each reconnect attempt; the short constructor uses 8000.
        /// </summary>
        private readonly int _reconnectDelay;
        private readonly DisposableResourceCollection<IConnectionManager> _connectionManagers = new DisposableResourceCollection<IConnectionManager>();
        /// <summary>
        /// Keyed by the remote IP address string without the port, so two connections to one host
        /// share a key.
        /// </summary>
        private readonly Dictionary<string, ITcpConnection> _connections;
        private readonly INetworkState _network;
        /// <summary>
        /// Factory used by Reconnect to open an outgoing connection; the short constructor passes
        /// CreateConnection.
        /// </summary>
        private readonly Func<IPEndPoint, INetworkState, ITcpConnection> _createConnectionFunc;
        private readonly ILog _log;
        /// <summary>
        /// Set by Start and read by AddManager so that managers added later are started
        /// immediately.
        /// </summary>
        private bool _started;

        public CompositeTcpConnectionManager(INetworkState network)
            : this(network, CreateConnection, 8000) { }

        public CompositeTcpConnectionManager(INetworkState network, Func<IPEndPoint, INetworkState, ITcpConnection> createConnectionFunc, int reconnectDelay)
        {
            if (network == null)
            {
                throw new ArgumentNullException("network");
            }

            if (createConnectionFunc == null)
            {
                throw new ArgumentNullException("createConnectionFunc");
            }

            _network = network;
            _createConnectionFunc = createConnectionFunc;
            _reconnectDelay = reconnectDelay;
            _log = LogManager.Logger;

            _connections = new Dictionary<string, ITcpConnection>();

            Sync.FinishInitialization();
        }

        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        public void Start()
        {
            Sync.ExecuteEnsuringNotDisposed(() =>
                                            {
                                                if (!_started)
                                                {
                                                    // ToList takes a snapshot before starting each
                                                    // manager; a second call to Start does nothing
                                                    // because _started is already true.
                                                    _connectionManagers.ToList().ForEach(cm => cm.Start());
                                                    _started = true;
                                                }
                                            });
        }

        public void AddManager(IConnectionManager connectionManager)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager");
            }

            Sync.ExecuteEnsuringNotDisposed(() =>
                                            {
                                                _connectionManagers.Add(connectionManager);
                                                // Subscribing before starting means no connection
                                                // raised during the manager's Start is missed.
                                                connectionManager.ConnectionAvailable += ConnectionManagerConnectionAvailable;
                                                if (_started)
                                                {
                                                    // Managers added before Start wait until Start
                                                    // starts them all together.
                                                    connectionManager.Start();
                                                }
                                            });
        }

        public void RemoveManager(IConnectionManager connectionManager)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager");
            }

            Sync.ExecuteEnsuringNotDisposed(() =>
                                            {
                                                // Only unsubscribes and removes the manager;
                                                // connections it already raised stay in the table.
                                                connectionManager.ConnectionAvailable -= ConnectionManagerConnectionAvailable;
                                                _connectionManagers.Remove(connectionManager);
                                            });
        }

        protected override void HandleDisposing()
        {
            _connectionManagers.Dispose();
        }

        private static ITcpConnection CreateConnection(IPEndPoint endpoint, INetworkState networkState)
        {
            // Connect blocks until the connection is made and throws SocketException on failure,
            // which Reconnect counts as a failed attempt.
            var client = new TcpClient();
            client.Connect(endpoint);
            var connectionType = networkState.DetermineConnectionType(client.Client);
            // true is passed for connections this side opens; the asynchronous incoming listener
            // passes false.
            return new TcpConnection(client, connectionType, true);
        }

        private void ConnectionManagerConnectionAvailable(object sender, ConnectionEventArgs e)
        {
            OnConnectionAvailable(e);
        }

        private void OnConnectionAvailable(ConnectionEventArgs e)
        {
            var handler = ConnectionAvailable;

            // With no subscriber, the connection is neither recorded nor disposed, and nothing is
            // raised.
            if (handler != null)
            {
                // Subscribers only see connections that AddConnection kept; a connection that lost
                // to an existing one is never raised.
                if (AddConnection((ITcpConnection)e.Connection))
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Returns true when newConnection was recorded. The duplicate decision runs under the
        /// table lock, and the losing connection is disposed afterwards on a pool thread, so the
        /// caller does not wait for it to close.
        /// </summary>
        private bool AddConnection(ITcpConnection newConnection)
        {
            ITcpConnection connectionToDispose = null;

            var result = false;
            try
            {
                lock (_connections)
                {
                    var remoteEndpointAddress = newConnection.RemoteEndPoint.Address.ToString();

                    ITcpConnection aleadyExistentConnection;
                    // An entry whose connection is already disposed is simply overwritten by the
                    // else branch below.
                    if (_connections.TryGetValue(remoteEndpointAddress, out aleadyExistentConnection) &&
                        !aleadyExistentConnection.IsDisposed)
                    {
                        _log.Trace("Two the same connections: {0} and {1}",
                                   newConnection.RemoteEndPoint,
                                   aleadyExistentConnection.RemoteEndPoint);
                        // Both ends of one TCP connection see the same two ports, only swapped, so
                        // each end computes the same weight for it. Peers applying this rule
                        // therefore agree on which of two crossing connections survives: the one
                        // with the smaller sum. Example: existing remote 51000 plus local 6000
                        // gives 57000, and new remote 6000 plus local 50200 gives 56200, so the
                        // existing one is replaced and disposed.
                        var newConnectionWeight = newConnection.RemoteEndPoint.Port + newConnection.LocalEndPoint.Port;
                        var aleadyExistentConnectionWeight = aleadyExistentConnection.RemoteEndPoint.Port +
                                                             aleadyExistentConnection.LocalEndPoint.Port;

                        // The old connection is unsubscribed before being queued for disposal so
                        // that its Disposed event neither removes the new entry nor starts a
                        // reconnect.
                        if (aleadyExistentConnectionWeight > newConnectionWeight)
                        {
                            connectionToDispose = aleadyExistentConnection;
                            aleadyExistentConnection.Disposed -= ConnectionDisposed;
                            _connections[remoteEndpointAddress] = newConnection;
                            newConnection.SubscribeToDisposed(ConnectionDisposed);

                            result = true;
                            _log.Trace("Update by new connection: {0}", newConnection.RemoteEndPoint);
                        }
                        else if (aleadyExistentConnectionWeight == newConnectionWeight)
                        {
                            // With equal sums and the same remote endpoint, the entry switches to
                            // the new object and the old one is unsubscribed but not queued for
                            // disposal. With equal sums and different endpoints, such as remote
                            // 5000 plus local 6000 against remote 6000 plus local 5000, the
                            // existing one stays and the new one is disposed.
                            if (Equals(aleadyExistentConnection.RemoteEndPoint, newConnection.RemoteEndPoint))
                            {
                                aleadyExistentConnection.Disposed -= ConnectionDisposed;
                                _connections[remoteEndpointAddress] = newConnection;
                                newConnection.SubscribeToDisposed(ConnectionDisposed);

                                result = true;
                            }
                            else
                            {
                                connectionToDispose = newConnection;
                            }

                            _log.Trace(
                                "There are identical connections: {0} and {1}. Leave them alone.",
                                newConnection.RemoteEndPoint,
                                aleadyExistentConnection.RemoteEndPoint);
                        }
                        else
                        {
                            // The existing connection has the smaller sum, so the new one is
                            // rejected and disposed.
                            connectionToDispose = newConnection;
                            _log.Trace("Leave an existent connection: {0}", aleadyExistentConnection.RemoteEndPoint);
                        }
                    }
                    else
                    {
                        _connections[remoteEndpointAddress] = newConnection;
                        newConnection.SubscribeToDisposed(ConnectionDisposed);
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure rejects the connection; a connection already chosen for disposal
                // before the failure is still disposed below.
                _log.Warn(@"Exception of TCP connection creation: " + e, new object[] { });
                result = false;
            }

            // Queued on every call. The work item does nothing when no connection was chosen, and
            // any exception from Dispose is discarded.
            ThreadPool.QueueUserWorkItem(
                s =>
                {
                    try
                    {
                        if (connectionToDispose != null)
                        {
                            connectionToDispose.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                    }
                });

            return result;
        }

        /// <summary>
        /// Runs on its own background thread with the lost connection's remote endpoint. It makes
        /// up to three attempts, each after sleeping _reconnectDelay, so with the default of 8000
        /// ms the last attempt starts about 24 seconds after the loss.
        /// </summary>
        private void Reconnect(object arg)
        {
            var remoteEndpoint = (IPEndPoint)arg;
            var platformName = remoteEndpoint.Address.ToString();
            bool alreadyExists;
            for (var i = 0; i < 3; i++)
            {
                Thread.Sleep(_reconnectDelay);

                lock (_connections)
                {
                    // Stops as soon as any connection to that address is in the table, for example
                    // one raised meanwhile by another manager.
                    alreadyExists = _connections.ContainsKey(platformName);
                }

                if (alreadyExists)
                {
                    break;
                }

                try
                {
                    var reopenedConnection = _createConnectionFunc(remoteEndpoint, _network);
                    // The new connection goes through the same duplicate check as any other. The
                    // loop ends after one successful creation, even if AddConnection rejects the
                    // connection or nobody is subscribed.
                    OnConnectionAvailable(new ConnectionEventArgs(reopenedConnection));
                }
                catch (SocketException ex)
                {
                    _log.Trace("Connection wasn't established with the {0}: {1}", remoteEndpoint, ex);
                    // A failed connect moves on to the next attempt; after the third, the thread
                    // ends.
                    continue;
                }
                catch (Exception ex)
                {
                    _log.Error("Error on connecting to the {0}: {1}", remoteEndpoint, ex);
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Handles the Disposed event of every connection recorded in the table.
        /// </summary>
        private void ConnectionDisposed(object sender, EventArgs e)
        {
            try
            {
                var disposedConnection = (ITcpConnection)sender;
                // Only connections that report this flag get a reconnect thread.
                var needToReconnect = disposedConnection.IsPingRequestRequired;
                disposedConnection.Disposed -= ConnectionDisposed;
                var removed = false;

                lock (_connections)
                {
                    if (_connections.ContainsValue(disposedConnection))
                    {
                        // The key is looked up by value under the same lock; ContainsValue has
                        // just shown a match exists, so First always finds one.
                        var platformName = _connections.Where(k => k.Value == disposedConnection).Select(k => k.Key).First();
                        removed = _connections.Remove(platformName);
                    }
                }

                // No reconnect happens once this manager is disposed, for a connection no longer
                // in the table, or when the connection does not request it.
                if (!IsDisposed && removed && needToReconnect)
                {
                    // A separate background thread is used because Reconnect sleeps between
                    // attempts; as a background thread, it does not keep the process alive.
                    new Thread(Reconnect)
                        {
                            IsBackground = true,
                            Name = "TCP reconnect to " + disposedConnection.RemoteEndPoint
                        }.Start(disposedConnection.RemoteEndPoint);
                }
            }
            catch (Exception ex)
            {
                _log.Error(@"Exception of disposing connection" + ex, new object[] { });
            }
        }
    }
}
