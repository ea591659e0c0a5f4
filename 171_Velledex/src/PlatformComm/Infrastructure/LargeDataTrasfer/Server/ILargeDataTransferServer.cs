using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server
{
    /// <summary>
    /// Answers other platforms' requests for the items of its storage.
    /// </summary>
    public interface ILargeDataTransferServer : IDisposable
    {
        /// <summary>
        /// Starts answering requests; true when it succeeded.
        /// </summary>
        bool Start();

        bool Stop();
    }
}
