/*
 * Declares a factory that creates an IObjectReceiver from a receiver name and size.
 */
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories
{
    public interface IObjectReceiverFactory
    {
        IObjectReceiver Create(string receiverName, int receiverSize);
    }
}
