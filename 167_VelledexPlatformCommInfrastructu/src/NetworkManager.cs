/*
 * Finds peers over multicast and opens TCP connections to them. Each announcement is the ASCII
 * text "command;platformName;exchangePort". Start and each change to online broadcast command 1. A
 * peer that hears command 1 broadcasts command 2. A peer that hears command 2 from an address with
 * no live connection connects to that address on a background thread. New connections are stored
 * under the remote IP string and raised through ConnectionAvailable, and their Disposed event
 * removes them again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections.Multicast;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class NetworkManager : DisposableResourceBase, IConnectionManager
    {
        private const int CommandImOnline = 1;
        private const int CommandHi = 2;

        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        private readonly string _platformName;
        private readonly INetworkState _network;
        private readonly MulticastSender _sender;
        private readonly MulticastReceiver _receiver;
        /// <summary>
        /// Keyed by the remote IP as text, which allows one connection per address. It is used
        /// under a lock from receiver threads, connect threads and disposal callbacks.
        /// </summary>
        private readonly Dictionary<string, TcpConnection> _connections;
        private readonly ILog _log;
        /// <summary>
        /// Static, so every NetworkManager in the process shares it. It is sent in every
        /// announcement and used when a command 2 carries no valid field count.
        /// </summary>
        private static int _exchangePort;

        public static int ExchangePort 
        {
            get { return _exchangePort; }
            set { _exchangePort = value; }
        }

        public NetworkManager(INetworkState network, string platformName)
        {
            if (network == null)
                throw new ArgumentNullException("network");

            _platformName = platformName;
            _network = network;
            _log = LogManager.Logger;

            _connections = new Dictionary<string, TcpConnection>();
            _sender = new MulticastSender(network);
            _receiver = new MulticastReceiver(network);

            _receiver.MessageReceived += MessageReceived;
            _network.Changed += NetworkStateChanged;
        }

        public void Start()
        {
            if (_network.IsOnline)
            {
                Send(CommandImOnline);
            }
        }

        private void NetworkStateChanged(object sender, NetworkStateChangedEventArgs e)
        {
            if (e.IsOnline)
            {
                _receiver.Initialize();
                Send(CommandImOnline);
            }
        }

        private void MessageReceived(object sender, MulticastArgs e)
        {
            var data = BytesToString(e.Buffer);

            // Datagrams from any local address are dropped, so this machine never answers or
            // connects to its own announcements.
            if (_network.IsLocalAddress(e.RemoteEndpoint.Address))
            {
                //ignore self commands
                return;
            }

            //remote machine is online and sending his network name
            if (data.StartsWith(string.Format("{0};", CommandImOnline)))
            {
                // The reply is multicast, so every peer that hears it may connect back, not only
                // the one that announced.
                Send(CommandHi);
            }

            //remote machine response on our CommandImOnline
            //need connect
            if (data.StartsWith(string.Format("{0};", CommandHi)))
            {
                //check for existing
                bool exists = false;
                lock (_connections)
                {
                    TcpConnection tcpConnection;
                    // A disposed connection still in the dictionary does not count, so a new
                    // attempt is started for that address.
                    if (_connections.TryGetValue(e.RemoteEndpoint.Address.ToString(), out tcpConnection)
                        && !tcpConnection.IsDisposed)
                    {
                        exists = true;
                    }
                }

                if (!exists)
                {
                    var dataSplited = data.Split(';');
                    int exchangePort;
                    // For "2;Alpha;8080" the split yields three fields and port 8080. Any other
                    // count, such as a name that contains ';', falls back to ExchangePort.
                    if (dataSplited.Length == 3)
                    {
                        if (!TryParsePort(dataSplited[2], out exchangePort))
                        {
                            _log.Trace("Invalid exchange port '{0}' from {1}", dataSplited[2], e.RemoteEndpoint);
                            return;
                        }
                    }
                    else
                    {
                        exchangePort = ExchangePort;
                    }

                    var remoteConnection = new IPEndPoint(e.RemoteEndpoint.Address, exchangePort);
                    // Connect blocks, so it runs on its own thread and the multicast receive loop
                    // stays free.
                    new Thread(Connect)
                    {
                        IsBackground = true,
                        Name = "TCP connect to " + remoteConnection
                    }.Start(remoteConnection);
                }
            }
        }

        private void Connect(object arg)
        {
            var connectionPoint = (IPEndPoint)arg;

            if (_network.IsLocalAddress(connectionPoint.Address))
            {
                //never!
                return;
            }

            var ip = connectionPoint.Address.ToString();

            try
            {
                var client = new TcpClient();
                client.Connect(connectionPoint);

                TcpConnection tcpConnection = null;
                var connectionType = _network.DetermineConnectionType(client.Client);

                lock (_connections)
                {
                    // Checked again because two Hi messages from one address can start two connect
                    // threads; the later socket is closed and nothing is raised.
                    if (_connections.ContainsKey(ip))
                    {
                        _log.Trace("Redundant TCP CONNECTION: {0}. Removing it.", ip);

                        if (client.Client != null)
                        {
                            client.Client.Dispose();
                            client.Close();
                        }
                    }
                    else
                    {
                        tcpConnection = new TcpConnection(client, connectionType, true);
                        tcpConnection.SubscribeToDisposed(ConnectionDisposed);
                        _connections.Add(ip, tcpConnection);
                    }
                }

                // Raised outside the lock so handlers do not hold up the dictionary. tcpConnection
                // stays null for a redundant socket.
                if (tcpConnection != null && ConnectionAvailable != null)
                {
                    ConnectionAvailable(this, new ConnectionEventArgs(tcpConnection));
                }
            }
            catch (SocketException error)
            {
                // An unreachable or refusing peer is only traced. Nothing is rethrown, since this
                // runs on a background thread.
                _log.Trace("Connection wasn't established with the {0}: {1}", connectionPoint, error);
            }
            catch (Exception error)
            {
                _log.Error("Error on connecting to the {0}: {1}", connectionPoint, error);
            }
        }

        private void ConnectionDisposed(object sender, EventArgs e)
        {
            lock (_connections)
            {
                try
                {
                    var connection = (TcpConnection)sender;
                    connection.Disposed -= ConnectionDisposed;
                    if (_connections.ContainsValue(connection))
                    {
                        // The sender is the connection itself, so its key is found by searching
                        // the entries in reverse.
                        var ip = _connections
                            .Where(k => k.Value == connection)
                            .Select(k => k.Key)
                            .FirstOrDefault();

                        _connections.Remove(ip);
                    }
                }
                catch (Exception error)
                {
                    _log.Error("Exception of disposing connection" + error);
                }
            }
        }

        private void Send(int command)
        {
            var message = string.Format("{0};{1};{2}", 
                command, _platformName, ExchangePort);

            _sender.Send(StringToBytes(message));
        }

        private static bool TryParsePort(string text, out int port)
        {
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                return false;

            // "0" and "70000" are rejected and "8080" passes. The invariant culture keeps parsing
            // independent of the machine's locale.
            return port > IPEndPoint.MinPort && port <= IPEndPoint.MaxPort;
        }

        private byte[] StringToBytes(string str)
        {
            return Encoding.ASCII.GetBytes(str);
        }

        private string BytesToString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes, 0, bytes.Length);
        }

        protected override void HandleDisposing()
        {
            // Unsubscribing first keeps a late online event from reinitializing the receiver after
            // it has been closed.
            _network.Changed -= NetworkStateChanged;
            _receiver.Dispose();
        }

    }
}
