/*
 * Looks up the IP endpoints at which a platform given by name can be reached.
 */
using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public interface IPlatformResolver
    {
        IEnumerable<IpEndPoint> ResolvePlatformIp(string platformName);
    }
}
