/*
 * Passes connect and disconnect requests for a platform name on to every registered establisher,
 * in the order they were added. Each request, registration and removal runs inside
 * Sync.ExecuteEnsuringNotDisposed from DisposableResourceBase. The composite itself opens no
 * connection and holds nothing besides the list.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public sealed class CompositeConnectionEstablisher : DisposableResourceBase, IConnectionEstablisher
    {
        public CompositeConnectionEstablisher()
        {
            // Field initializers run before this body, so the list already exists when
            // initialization is marked finished.
            Sync.FinishInitialization();
        }

        #region IConnectionEstablisher Members

        public void RequestForConnection(string platformName)
        {
            // List.ForEach stops at the first exception, so establishers after a failing one get
            // no request.
            Sync.ExecuteEnsuringNotDisposed(
                () => _connectionEstablishers.ForEach(cm => cm.RequestForConnection(platformName)));
        }

        public void RequestForDisconnection(string platformName)
        {
            Sync.ExecuteEnsuringNotDisposed(() => _connectionEstablishers.ForEach(cm => cm.RequestForDisconnection(platformName)));
        }

        /// <summary>
        /// Duplicates are not checked; an establisher added twice gets each request twice.
        /// </summary>
        public void AddEstablisher(IConnectionEstablisher connectionEstablisher)
        {
            if (connectionEstablisher == null)
                throw new ArgumentNullException("connectionEstablisher");

            Sync.ExecuteEnsuringNotDisposed(() =>
                                                {
                                                    _connectionEstablishers.Add(connectionEstablisher);
                                                });
        }

        /// <summary>
        /// List.Remove drops only the first match and does nothing if the establisher is not in the
        /// list.
        /// </summary>
        public void RemoveEstablisher(IConnectionEstablisher connectionEstablisher)
        {
            if (connectionEstablisher == null)
                throw new ArgumentNullException("connectionEstablisher");

            Sync.ExecuteEnsuringNotDisposed(() =>
                                                {
                                                    _connectionEstablishers.Remove(connectionEstablisher);
                                                });
        }

        #endregion

        /// <summary>
        /// The child establishers are not disposed here; their lifetime belongs to whoever added
        /// them.
        /// </summary>
        protected override void HandleDisposing()
        {
            // no managed resources.
        }

        private readonly List<IConnectionEstablisher> _connectionEstablishers = new List<IConnectionEstablisher>();
    }
}
