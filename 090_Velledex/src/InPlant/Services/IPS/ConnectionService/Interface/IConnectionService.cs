using System;
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;

namespace Velledex.InPlant.Services.IPS.ConnectionService.Interface
{
    /// <summary>
    /// Lists the platforms connected to this PC and tells when that list changes.
    /// </summary>
    public interface IConnectionService
    {
        /// <summary>
        /// Raised with the new list whenever a platform connects or disconnects.
        /// </summary>
        event EventHandler<IEnumerable<PlatformInformation>> CsConnectedPlatformsListChanged;

        /// <summary>
        /// Returns the platforms connected now.
        /// </summary>
        IEnumerable<PlatformInformation> GetConnectedPlatformsAsync();
    }
}
