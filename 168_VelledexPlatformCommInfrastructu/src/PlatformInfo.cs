/*
 * Serializable description of a platform, namely its name, connection types and platform type, as
 * passed to Report and ConnectedPlatformsReportedEventArgs.
 */
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    [Serializable]
    public class PlatformInfo
    {
        public string Name { get; set; }

        public ConnectionType[] AvailableConnectionTypes { get; set; }

        public PlatformType PlatformType { get; set; }
    }
}
