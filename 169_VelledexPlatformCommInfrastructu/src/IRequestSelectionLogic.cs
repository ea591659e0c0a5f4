/*
 * Declares a strategy that picks a SendRequest for a channel from a pool, given an excluded-type
 * mask.
 */
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface IRequestSelectionLogic
    {
        SendRequest SelectRequest(IChannel channel, IRequestPool requestPool, Connections.ConnectionType excludedMask);
    }
}
