/*
 * Carries one IPlatform to event handlers such as PlatformCreated; the constructor throws on null,
 * so Platform is never null once built.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public class PlatformEventArgs : EventArgs
    {
        public PlatformEventArgs(IPlatform platform)
        {
            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            this.Platform = platform;
        }

        public IPlatform Platform { get; private set; }
    }
}
