/*
 * Declares a factory that creates an IObjectSender from a receiver name and buffer size.
 */
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories
{
    public interface IObjectSenderFactory
    {
        IObjectSender Create(string receiverName, int receiverBufferSize);
    }
}
