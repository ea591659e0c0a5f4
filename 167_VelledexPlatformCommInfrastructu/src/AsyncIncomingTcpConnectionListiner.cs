/*
 * Accepts incoming TCP connections on the exchange port without a dedicated thread: one
 * asynchronous accept is kept pending on the listener's socket and re-armed from each callback.
 * Accepted sockets whose remote address the network state reports as local are closed at once. The
 * rest are wrapped in a TcpClient, classified by the network state and raised through
 * ConnectionAvailable as TcpConnection objects. Start must be called after construction, and
 * disposing stops the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class AsyncIncomingTcpConnectionListiner : DisposableResourceBase, IConnectionManager
    {
        private readonly INetworkState _network;
        private readonly ILog _log = LogManager.Logger;
        private readonly TcpListener _listener;

        public AsyncIncomingTcpConnectionListiner(INetworkState network)
        {
            if (network == null)
            {
                throw new ArgumentNullException("network");
            }

            _network = network;

            var port = NetworkManager.ExchangePort;
            // Binds to every IPv4 interface on the shared exchange port.
            _listener = new TcpListener(IPAddress.Any, port);

            Sync.FinishInitialization();
        }

        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        public void Start()
        {
            _listener.Start();
            BeginAccept();
        }

        private void BeginAccept()
        {
            try
            {
                // Only one accept is pending at a time, and the next is issued from
                // AcceptCallback, so connections are accepted one after another. If issuing fails,
                // the error is logged and no further accept is started.
                _listener.Server.BeginAccept(AcceptCallback, null);
            }
            catch (Exception ex)
            {
                _log.Error("Tcp client begin accepting exception {0}", ex);
            }
        }

        private void AcceptCallback(IAsyncResult ar)
        {
            try
            {
                // Runs on an I/O completion thread. EndAccept throws once the listener has been
                // stopped, and the catches below handle that.
                Socket newIncomingConnection = _listener.Server.EndAccept(ar);
                IPEndPoint remoteEndPoint = (IPEndPoint)newIncomingConnection.RemoteEndPoint;
                // Connections from this machine's own addresses are refused by closing the socket,
                // so a local connection is never raised.
                if (_network.IsLocalAddress(remoteEndPoint.Address))
                {
                    newIncomingConnection.Dispose();
                }
                else
                {
                    // TcpClient has no public constructor that adopts an existing Socket, so the
                    // non-public one taking a Socket is found by reflection and invoked to wrap
                    // the accepted socket.
                    ConstructorInfo ci =
                        typeof(TcpClient).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance,
                                                         null,
                                                         new[] { typeof(Socket) },
                                                         null);

                    var futureTcpClient = (TcpClient)ci.Invoke(new object[] { newIncomingConnection });
                    var connectionType = _network.DetermineConnectionType(newIncomingConnection);
                    // false is passed for accepted connections;
                    // CompositeTcpConnectionManager.CreateConnection passes true for the ones it
                    // opens.
                    NotifyConnectionAvailable(new TcpConnection(futureTcpClient, connectionType, false));
                }
            }
            catch (SocketException ex)
            {
               _log.Trace("AsyncIncomingTcpConnectionListiner AcceptCallback Socket Exception: {0}",  ex);
            }
            catch (ArgumentException)
            {
            }
            catch (Exception ex)
            {
                _log.Error("Tcp client accepting exception {0}", ex);
            }

            // Re-arms after every outcome, success or any caught exception, until the object is
            // disposed.
            if (!IsDisposed)
            {
                BeginAccept();
            }
        }

        private void NotifyConnectionAvailable(Connection connection)
        {
            // Copying the delegate first stops a concurrent unsubscribe between the null check and
            // the call from causing a null invocation.
            var handler = ConnectionAvailable;
            if (handler != null)
            {
                // A throwing subscriber is logged and swallowed so the accept loop keeps running.
                try
                {
                    handler(this, new ConnectionEventArgs(connection));
                }
                catch (Exception ex)
                {
                    _log.Error("ConnectionAvailable handler exception {0}", ex);
                }
            }
        }

        protected override void HandleDisposing()
        {
            try
            {
                // Stopping closes the listening socket, which completes the pending accept with an
                // error.
                _listener.Stop();
            }
            catch (Exception ex)
            {
                _log.Error("TCP Incoming Listiner terminate error {0}", ex);
            }
        }
    }
}
