/*
 * Declares a factory that creates an IDataReceiver from a receiver name and size.
 */
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories
{
    public interface IDataReceiverFactory
    {
        IDataReceiver Create(string receiverName, int receiverSize);
    }
}
