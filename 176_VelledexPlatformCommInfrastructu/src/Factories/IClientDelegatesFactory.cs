/*
 * Declares a factory that produces the message-received and message-delivered delegates for a
 * given application identifier.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories
{
    public interface IClientDelegatesFactory
    {
        MessageReceivedDelegate CreateMessageReceivedDelegate(string appId);
        MessageDeliveredDelegate CreateMessageDeliveredDelegate(string appId);
    }
} 
