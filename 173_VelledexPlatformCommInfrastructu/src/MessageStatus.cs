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
        Available
    }
}
