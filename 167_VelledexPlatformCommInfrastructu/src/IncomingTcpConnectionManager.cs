/*
 * Incoming-connection manager built on ConnectionManagerBase that accepts one TCP client per
 * InstantiateConnection call and raises it through NotifyConnectionAvailable.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public sealed class IncomingTcpConnectionManager : ConnectionManagerBase
    {
        private readonly TcpListener _listener;

        public IncomingTcpConnectionManager()
            : this(NetworkManager.ExchangePort)
            {}

        public IncomingTcpConnectionManager(int port)
        {
            ConnectionCheckingInterval = 0;

            // Only values below 1 are rejected here; TcpListener itself rejects ports above 65535.
            if (port < 1)
            {
                throw new ArgumentException("port");
            }

            _listener = new TcpListener(IPAddress.Any, port);

            Sync.FinishInitialization();
        }

        public override void Start()
        {
            // AcceptTcpClient requires a started listener, so the listener starts before the base
            // class does.
            _listener.Start();
            base.Start();
        }

        protected override Connection InstantiateConnection()
        {
            try
            {
                // Blocks until a client connects.
                var newIncomingConnection = _listener.AcceptTcpClient();
                var newConnection = new TcpConnection(newIncomingConnection);

                NotifyConnectionAvailable(newConnection);
            }
            catch (Exception e)
            {
                Log.Error("Tcp connection accepting error {0} ", e);
            }
            
            // Always returns null; accepted connections reach callers only through the
            // notification above.
            return null;
        }

        protected override void HandleDisposing()
        {
            _listener.Stop();

            base.HandleDisposing();
        }
    }
}
