namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    using System;

    /// <summary>
    /// Creates the named channel interface.
    /// </summary>
    public interface INamedChannel : IChannel
    {
        /// <summary>
        /// Occurs when [name obtained].
        /// </summary>
        event EventHandler NameObtained;

        /// <summary>
        /// Gets the name of the platform the controller is connected to.
        /// </summary>
        string PlatformName { get; }

        /// <summary>
        /// Gets the type of the platform the controller is connected to.
        /// </summary>
        string PlatformType { get; }

        /// <summary>
        /// Subscribes to name obtained.
        /// </summary>
        /// <param name="handler">The handler.</param>
        void SubscribeToNameObtained(EventHandler handler);
    }
}
