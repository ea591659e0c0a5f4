/*
 * Callback type through which a broker hands a received message to a registered application.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public delegate void MessageReceivedDelegate(IMessage message);
}
