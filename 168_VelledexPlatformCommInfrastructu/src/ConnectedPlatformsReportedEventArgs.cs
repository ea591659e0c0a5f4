/*
 * Carries an array of PlatformInfo records to event handlers; null is rejected, an empty array is
 * accepted, and the array reference is stored as given.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public class ConnectedPlatformsReportedEventArgs : EventArgs
    {
        public ConnectedPlatformsReportedEventArgs(PlatformInfo[] platformInfos)
        {
            if (platformInfos == null)
            {
                throw new ArgumentNullException("platformInfos");
            }

            this.PlatformInfos = platformInfos;
        }

        public PlatformInfo[] PlatformInfos { get; private set; }
    }
}
