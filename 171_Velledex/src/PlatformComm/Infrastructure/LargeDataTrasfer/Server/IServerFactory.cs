using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server
{

    /// <summary>
    /// Large data transfer server factory interface
    /// </summary>
    public interface IServerFactory
    {
        /// <summary>
        /// Builds the server.
        /// </summary>
        /// <param name="path">The data items path.</param>
        /// <param name="serverApplicationName">Name of the server application.</param>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="maxTotalBufferSize">The maximum total buffer size</param>
        /// <returns>ILargeDataTransferServer object</returns>
        ILargeDataTransferServer BuidServer(string path, string serverApplicationName, IMessageBroker messageBroker, int maxTotalBufferSize);
    }
}
