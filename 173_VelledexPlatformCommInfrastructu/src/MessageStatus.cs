using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// Indicates the current message status.
    /// </summary>
    [Serializable]
    public enum MessageStatus
    {
        /// <summary>
        /// None is the default for a new header.
        /// </summary>
        None,
        Empty,
        Confirmed,
        Available,
        /// <summary>
        /// Stored on its source platform, waiting to be transferred.
        /// </summary>
        Sent,
        /// <summary>
        /// Stored on its destination platform, waiting to be handed to the application.
        /// </summary>
        Received,
        Delivered,
        Undelivered,
        Unsent
    }
}
