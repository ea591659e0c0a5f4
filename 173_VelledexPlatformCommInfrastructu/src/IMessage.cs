using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// Provides delivery capabilities that transmit the contents and other header information of messages to and from destination queues.
    /// </summary>
    public interface IMessage : IFormattable, ICloneable
    {
        /// <summary>
        /// Gets or sets the header of a message.
        /// </summary>
        MessageHeader Header
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the body (represented as object) of a message.
        /// </summary>
        Object Body
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether body represents an exception
        /// </summary>
        bool HasException
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets exception type name if the body represents an exception
        /// </summary>
        String ExceptionTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// Lock object that guards the body; hold it to read the body and dependent header fields
        /// together consistently.
        /// </summary>
        object SyncRoot
        {
            get;
        }
    }
}
