using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// The host's message broker: it stores sent messages and hands received ones to the
    /// registered applications until it is disposed.
    /// </summary>
    public interface IMessageBrokerService : IMessageBroker, IDisposableResource
    {
    }
}
