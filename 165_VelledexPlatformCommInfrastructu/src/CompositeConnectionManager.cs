/*
 * Merges several connection managers into one source: every added manager's ConnectionAvailable is
 * re-raised as this object's own event, with this object as sender. Start starts the managers held
 * at that moment, and a manager added after Start is started as it is added, so Start and
 * AddManager may come in either order. Every mutation runs inside Sync.ExecuteEnsuringNotDisposed,
 * and disposing the composite passes the held managers to the collection's Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public sealed class CompositeConnectionManager : DisposableResourceBase, IConnectionManager, ICompositeConnectionManager
    {
        public CompositeConnectionManager()
        {
            Sync.FinishInitialization();
        }

        #region IConnectionManager Members

        public void Start()
        {
            Sync.ExecuteEnsuringNotDisposed(() =>
                                                {
                                                    // Later calls to Start do nothing once _started is
                                                    // set; ToList iterates a copy of the collection
                                                    // rather than the collection itself.
                                                    if (!_started)
                                                        _connectionManagers.ToList().ForEach(cm => cm.Start());
                                                    // Set even when no manager is held yet, so every
                                                    // manager added later is started on arrival.
                                                    _started = true;
                                                });
        }

        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        #endregion

        #region ICompositeConnectionManager members

        public void AddManager(IConnectionManager connectionManager)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");

            Sync.ExecuteEnsuringNotDisposed(() =>
                                                {
                                                    _connectionManagers.Add(connectionManager);
                                                    // Subscribing before Start means a connection
                                                    // announced during Start is already forwarded.
                                                    connectionManager.ConnectionAvailable +=
                                                        ConnectionManagerConnectionAvailable;
                                                    // A manager added after Start would otherwise never
                                                    // be started.
                                                    if (_started) //connection establish has already been started.
                                                        connectionManager.Start();
                                                });
        }

        /// <summary>
        /// Unsubscribes and drops the manager without stopping or disposing it.
        /// </summary>
        public void RemoveManager(IConnectionManager connectionManager)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");

            Sync.ExecuteEnsuringNotDisposed(() =>
                                                {
                                                    connectionManager.ConnectionAvailable -=
                                                        ConnectionManagerConnectionAvailable;
                                                    _connectionManagers.Remove(connectionManager);
                                                });
        }

        #endregion

        protected override void HandleDisposing()
        {
            // Dispose managed resources.
            _connectionManagers.Dispose();
        }

        private void ConnectionManagerConnectionAvailable(object sender, ConnectionEventArgs e)
        {
            OnConnectionAvailable(e);
        }

        private void OnConnectionAvailable(ConnectionEventArgs e)
        {
            // The delegate is copied first so an unsubscribe between the null check and the call
            // can't leave a null handler.
            var handler = ConnectionAvailable;
            if (handler != null) handler(this, e);
        }

        private readonly DisposableResourceCollection<IConnectionManager> _connectionManagers =
            new DisposableResourceCollection<IConnectionManager>();

        /// <summary>
        /// Set by the first Start and never cleared.
        /// </summary>
        private bool _started;
    }
}
