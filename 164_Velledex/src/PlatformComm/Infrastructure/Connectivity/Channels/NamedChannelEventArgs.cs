namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    using System;

    /// <summary>
    /// Creates the named channel event arguments.
    /// </summary>
    public class NamedChannelEventArgs : EventArgs
    {
        /// <summary>
        /// initializes a new instance of the class
        /// </summary>
        /// <param name="namedChannel">The named channel.</param>
        public NamedChannelEventArgs(INamedChannel namedChannel)
        {
            // The channel is required up front, so handlers of NamedChannelCreated can use
            // NamedChannel without a null check.
            if (namedChannel == null)
            {
                throw new ArgumentNullException("namedChannel");
            }

            NamedChannel = namedChannel;
        }

        /// <summary>
        /// Gets the named channel.
        /// </summary>
        public INamedChannel NamedChannel { get; private set; }
    }
}
