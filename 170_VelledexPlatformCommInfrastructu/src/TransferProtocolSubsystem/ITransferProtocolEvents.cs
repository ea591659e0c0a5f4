using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem
{
    /// <summary>
    /// Inbound descriptor, block and error events are meant to start flowing only after
    /// ResumeEvents is called, so handlers should be subscribed before calling it or early messages
    /// may be missed.
    /// </summary>
    public interface ITransferProtocolEvents : IDisposable
    {
        /// <summary>
        /// Raised when a data descriptor is received
        /// </summary>
        event EventHandler<DataDescriptorAvailableEventArgs> DataDescriptorAvailable;

        /// <summary>
        /// Raised when a data block is received
        /// </summary>
        event EventHandler<DataBlockAvailableEventArgs> DataBlockAvailable;

        /// <summary>
        /// Raised when an exception occurs inside the underlying transfer protocol subsystem
        /// </summary>
        event EventHandler<TransferExceptionEventArgs> TransferExceptionOccurred;

        /// <summary>
        /// Enables the events and lets reception of inboud events (messages)
        /// </summary>
        void ResumeEvents();
    }
}
