/*
 * Base for managers that keep one connection alive. Start runs a background loop that, every
 * ConnectionCheckingInterval milliseconds, creates a connection through InstantiateConnection
 * whenever there is none or the last one was disposed, and raises ConnectionAvailable for it. Once
 * the manager is disposed the loop ends and disposes its current connection.
 */
using System;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public abstract class ConnectionManagerBase : DisposableResourceBase, IConnectionManager
    {
        protected int ConnectionCheckingInterval = 1000;

        protected ConnectionManagerBase()
        {
        }

        #region IConnectionManager Members

        public virtual void Start()
        {
            // Each call starts a separate thread, so calling Start twice runs two loops.
            new Thread(DoConnect) { IsBackground = true, Name = string.Format("{0}: connecting...", this) }.Start();
        }

        private void DoConnect()
        {
            Connection connection = null;

            while (!IsDisposed)
            {
                if (connection == null || connection.IsDisposed)
                {
                    connection = InstantiateConnection();
                    // A null result means no connection this round; the next round tries again.
                    if (connection != null)
                    {
                        NotifyConnectionAvailable(connection);
                    }
                }

                // With the default of 1000 ms, disposal is noticed only after the current sleep
                // ends.
                Thread.Sleep(ConnectionCheckingInterval);
            }

            if (connection != null)
            {
                connection.Dispose();
            }
        }

        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        #endregion

        protected void NotifyConnectionAvailable(Connection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            var h = ConnectionAvailable;
            if (h != null) h(this, new ConnectionEventArgs(connection));
        }

        protected override void HandleDisposing()
        {
        }

        protected abstract Connection InstantiateConnection();

        protected readonly ILog Log = LogManager.Logger;
    }
}
