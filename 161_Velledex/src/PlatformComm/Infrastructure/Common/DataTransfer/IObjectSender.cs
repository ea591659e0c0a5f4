/*
 * Declares a disposable sender that accepts any object for transmission.
 */
namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    using Velledex.Dragon.Utility;

    public interface IObjectSender : IDisposableResource
    {
        void Send(object instance);
    }
}
