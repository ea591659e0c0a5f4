/*
 * Declares a factory that creates an IDataSender from a receiver name and buffer size.
 */
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories
{
    public interface IDataSenderFactory
    {
        IDataSender Create(string receiverName, int receiverBufferSize);
    }
}
