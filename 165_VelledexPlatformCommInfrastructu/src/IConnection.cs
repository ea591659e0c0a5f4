/*
 * Contract for a framed byte link. Send transmits one payload, received payloads arrive through
 * BytesReceived, and the link reports its type and address.
 */
using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public interface IConnection : IDisposableResource
    {
        event EventHandler<BytesReceivedEventArgs> BytesReceived;
        ConnectionType ConnectionType { get; }
        string Address { get; }
        bool IsPingRequestRequired { get; }
        void Send(byte[] bytes, int offset, int count);
        void SubscribeToBytesReceived(EventHandler<BytesReceivedEventArgs> handler);
    }
}
