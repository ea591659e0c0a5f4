using System;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    /// <summary>
    /// Fetches data items from other servers block by block and reports how each transfer goes.
    /// </summary>
    public interface ILargeDataTransferService : IDisposable
    {
        event EventHandler<TransferringStateChangedEventArgs> TransferringStateChanged;

        /// <summary>
        /// Goes on with the transfers saved before; called once, before any other call.
        /// </summary>
        void ResumeAllTransferrings();

        void InitiateTransferring(DataId dataId, string destinationDirectory, string sourceApp, object state,
            MessageDeliveryVerificationType messageDeliveryVerificationType);

        void PauseTransferring(DataId dataId);

        void ResumeTransferring(DataId dataId);

        void CancelTransferring(DataId dataId);
    }
}
