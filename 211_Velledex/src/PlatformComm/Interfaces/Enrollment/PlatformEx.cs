/*
 * A subclass of Platform that adds no members and only forwards its constructor arguments, so it
 * behaves exactly as a plain Platform.
 */
using System;
using System.Collections.Generic;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    /// <summary>
    /// Without a message, each use only raises a compiler warning, not an error.
    /// </summary>
    [Obsolete]
    public class PlatformEx : Platform
    {
        public PlatformEx(PlatformId id, IEnumerable<ConnectionType> availableConnectionTypes, PlatformType platformType)
            : base(id, availableConnectionTypes, platformType)
        {
        }
    }
}
