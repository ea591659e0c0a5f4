namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    using System;
    using Velledex.Dragon.Utility;
    using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

    /// <summary>
    /// Creates the Interface for the Channel.
    /// </summary>
    public interface IChannel : IDisposableResource
    {
        /// <summary>
        /// Occurs when [tagged data received].
        /// </summary>
        event EventHandler<TaggedDataReceivedEventArgs> TaggedDataReceived;

        /// <summary>
        /// Gets the type of the connection.
        /// </summary>
        ConnectionType ConnectionType { get; }

        /// <summary>
        /// Gets a value indicating whether a ping request is  required given the channel type.
        /// </summary>
        bool IsPingRequestRequired { get; }

        /// <summary>
        /// Gets the address.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Sends the specified tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="data">The data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        void Send(string tag, byte[] data, int offset, int count);

        /// <summary>
        /// Subscribes to message received with matching tag.
        /// </summary>
        /// <param name="handler">The handler.</param>
        void SubscribeToTaggedDataReceived(EventHandler<TaggedDataReceivedEventArgs> handler);
    }
}
