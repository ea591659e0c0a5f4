using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    /// <summary>
    /// Network state change notification arguments.
    /// </summary>
    public class NetworkStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs instance of NetworkStateChangedEventArgs.
        /// </summary>
        public NetworkStateChangedEventArgs(bool isOnline)
        {           
            // Carries only the new online flag; it is fixed at construction and cannot be changed
            // by handlers.
            IsOnline = isOnline;
        }            

        /// <summary>
        /// Gets a value whether the network is online or not.
        /// </summary>
        public bool IsOnline { get; private set; }
    }
}
