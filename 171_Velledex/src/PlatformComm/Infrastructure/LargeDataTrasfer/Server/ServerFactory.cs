using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server
{

    /// <summary>
    /// Server factory
    /// </summary>
    public class ServerFactory: IServerFactory
    {
        /// <summary>
        /// Builds the server.
        /// </summary>
        /// <param name="path">The data items path.</param>
        /// <param name="serverApplicationName">Name of the server application.</param>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="maxTotalBufferSize">The maximum total buffer size</param>
        /// <returns>ILargeDataTransferServer object</returns>
        public ILargeDataTransferServer BuidServer(string path, string serverApplicationName, IMessageBroker messageBroker, int maxTotalBufferSize)
        {
            // Each server gets its own file system storage rooted at path. The server owns it and
            // disposes it in its Dispose, so it must not be shared between servers.
            var fileSystemStorage = new FileSystemStorage(path);
            return new LargeDataTransferServer(serverApplicationName, fileSystemStorage, messageBroker, maxTotalBufferSize);
        }
    }
}
