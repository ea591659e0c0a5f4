/*
 * Accepts incoming TCP connections on the exchange port using a dedicated background thread that
 * blocks in AcceptTcpClient and raises ConnectionAvailable for each accepted client. Unlike the
 * asynchronous listener, it filters out no local addresses. Disposing stops the listener and
 * aborts the thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class IncomingTcpConnectionListiner : DisposableResourceBase, IConnectionManager
    {
        private readonly ILog _log = LogManager.Logger;
        private readonly TcpListener _listener;

        private Thread _listeningThread;

        public IncomingTcpConnectionListiner()
        {
            var port = NetworkManager.ExchangePort;
            _listener = new TcpListener(IPAddress.Any, port);
            Sync.FinishInitialization();
        }

        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        public void Start()
        {
            _listener.Start();
            // The thread is a background thread so that the blocked accept does not keep the
            // process alive.
            _listeningThread = new Thread(Listen)
            {
                Name = "Incoming TCP connections listener",
                IsBackground = true
            };

            _listeningThread.Start();
        }

        private void Listen()
        {
            // Any exception, including the one a stopped listener raises from the blocked accept,
            // is logged, and the loop retries until IsDisposed turns true.
            while (!IsDisposed)
            {
                try
                {
                    var newIncomingConnection = _listener.AcceptTcpClient();
                    NotifyConnectionAvailable(new TcpConnection(newIncomingConnection));
                }
                catch (Exception ex)
                {
                    _log.Error("Tcp client accepting exception {0}", ex);
                }
            }
        }

        private void NotifyConnectionAvailable(Connection connection)
        {
            var handler = ConnectionAvailable;
            if (handler != null)
            {
                // Subscriber exceptions are logged here so the accept loop keeps running.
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
                _listener.Stop();
                // If Start was never called, the thread field is null; the resulting exception is
                // caught and logged below.
                _listeningThread.Abort();
            }
            catch (Exception ex)
            {
                _log.Error("TCP Incoming Listiner terminate error {0}", ex);
            }
        }
    }
}
