using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// An application's connection to the host's message broker; disposing it ends the
    /// connection.
    /// </summary>
    public interface IMessageBrokerClient : IMessageBroker, IDisposableResource
    {
    }
}
