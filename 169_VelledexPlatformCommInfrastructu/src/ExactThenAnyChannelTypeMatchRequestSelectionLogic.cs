using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// Gives a channel the first request made for exactly its connection type; failing that, the
    /// first request it can carry that no channel of an excluded type could carry.
    /// </summary>
    public sealed class ExactThenAnyChannelTypeMatchRequestSelectionLogic : IRequestSelectionLogic
    {
        public SendRequest SelectRequest(IChannel channel, IRequestPool requestPool, Connections.ConnectionType excludedMask)
        {
            var connectionType = channel.ConnectionType;
            return requestPool.GetExact(connectionType) ?? requestPool.GetAny(connectionType, excludedMask);
        }
    }
}
