/*
 * Disposable contract that returns the platform to use as the next hop toward a named destination
 * platform.
 */
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface ITopologyAnalyzer : IDisposableResource
    {
        IPlatform GetNextPathSegment(string destinationPlatformName);
    }
}
