namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    using System;
    using Velledex.Dragon.Utility;

    /// <summary>
    /// Creates the interface for the channel manager.
    /// </summary>
    public interface IChannelManager : IDisposableResource
    {
        /// <summary>
        /// Occurs when [named channel created].
        /// </summary>
        event EventHandler<NamedChannelEventArgs> NamedChannelCreated;

        /// <summary>
        /// Starts the channel management.
        /// </summary>
        void StartChannelManagement();
    }
}
