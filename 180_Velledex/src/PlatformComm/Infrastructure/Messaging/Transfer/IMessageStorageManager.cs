using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
    /// <summary>
    /// Moves the stored messages between the storage and the transfer service and reports how
    /// their delivery ended.
    /// </summary>
    public interface IMessageStorageManager : IDisposableResource
    {
        /// <summary>
        /// The destination platform has confirmed a message.
        /// </summary>
        event EventHandler<MessageDeliveredEventArgs> MessageDelivered;

        /// <summary>
        /// A message could not be handed to any platform.
        /// </summary>
        event EventHandler<MessageSentEventArgs> MessageNotSent;
    }
}
