/*
 * Disposable source of connections that, after Start, announces each new one through
 * ConnectionAvailable.
 */
using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public interface IConnectionManager : IDisposableResource
    {
        void Start();
        event EventHandler<ConnectionEventArgs> ConnectionAvailable;
    }
}
