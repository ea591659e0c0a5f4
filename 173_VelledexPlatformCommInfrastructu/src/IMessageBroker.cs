/*
 * Contract for sending messages and for registering or removing, per application id, callbacks for
 * received messages and for delivery results.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public interface IMessageBroker
    {
        void Send(IMessage message);
        void RegisterForMessageReceiving(string appId, MessageReceivedDelegate callback);
        void UnregisterForMessageReceiving(string appId);
        void RegisterForMessageDelivering(string appId, MessageDeliveredDelegate callback);
        void UnregisterForMessageDelivering(string appId);
    }
}
