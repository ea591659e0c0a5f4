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
        /// The platform a message was sent to (its destination, or the next one on its route) has
        /// stored it.
        /// </summary>
        event EventHandler<MessageDeliveredEventArgs> MessageDelivered;

        /// <summary>
        /// A message whose delivery is not guaranteed has no route to its destination.
        /// </summary>
        event EventHandler<MessageSentEventArgs> MessageNotSent;
    }
}
