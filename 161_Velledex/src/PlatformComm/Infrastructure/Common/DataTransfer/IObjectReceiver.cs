/*
 * Declares a disposable receiver that passes incoming objects to a subscribed callback.
 */
namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    using System;
    
    using Velledex.Dragon.Utility;

    public interface IObjectReceiver : IDisposableResource
    {
        void SubscribeForDataReceiving(Action<object> callback);
    }
}
