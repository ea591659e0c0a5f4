namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    using System;
    using Velledex.Dragon.Utility;

    public interface IDataReceiver : IDisposableResource
    {
        /// <summary>
        /// The callback gets each byte array that a sender sent to this receiver.
        /// </summary>
        void SubscribeForDataReceiving(Action<byte[]> callback);
    }
}
