using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// Routes through the platform that is the destination itself, or else through the one
    /// that reports the destination as its neighbour.
    /// </summary>
    public sealed class TopologyAnalyzer : CompositeResource, ITopologyAnalyzer
    {
        private readonly IPlatformManager _platformManager;

        public TopologyAnalyzer(IPlatformManager platformManager)
            : base(platformManager)
        {
            if (platformManager == null)
                throw new ArgumentNullException("platformManager");

            _platformManager = platformManager;
            Sync.FinishInitialization();
        }

        public IPlatform GetNextPathSegment(string destinationPlatformName)
        {
            if (destinationPlatformName == null)
                throw new ArgumentNullException("destinationPlatformName");

            return _platformManager.FindPlatformRelatedWithName(destinationPlatformName);
        }
    }
}
