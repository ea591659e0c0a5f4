namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Exposes the platforms connected right now. Callers should fetch the list again after
    /// ConnectedPlatformsListChanged fires.
    /// </summary>
    public interface IConnectedPlatforms
    {
        /// <summary>
        /// Returns current list of connected platforms
        /// </summary>
        /// <returns>List of platforms</returns>
        IEnumerable<Platform> GetConnectedPlatforms();

        /// <summary>
        /// Event to alert the user our connected platform list has changed
        /// </summary>
        event EventHandler<EventArgs> ConnectedPlatformsListChanged;
    }
}
