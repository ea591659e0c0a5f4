/*
 * Declares a disposable pool of SendRequest items: producers add with Put, consumers wait on
 * RequestAvailable and then take one by connection type or by exclusion mask.
 */
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface IRequestPool : IDisposableResource
    {
        WaitHandle RequestAvailable { get; }

        void Put(SendRequest request);

        SendRequest GetAny(ConnectionType connectionType, ConnectionType excludedMask);

        SendRequest GetExact(ConnectionType connectionType);

        void RemoveRequests(ConnectionType connectionType);

        int GetRequestsSize();
    }
}
