using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Platform = Velledex.PlatformComm.Interfaces.Enrollment.Platform;

namespace Velledex.PlatformComm.Enrollment.Local
{
    /// <summary>
    /// A class that enumerates all connected platforms along with their corresponding connection types.
    /// </summary>
    /// <seealso cref="Velledex.PlatformComm.Interfaces.Enrollment.ConnectedPlatformsBase" />
    /// <seealso cref="Velledex.PlatformComm.Interfaces.Enrollment.IConnectedPlatforms" />
    [Obsolete]
    public class MmfConnectedPlatformsEx : ConnectedPlatformsBase, IConnectedPlatforms
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MmfConnectedPlatformsEx" /> class.
        /// </summary>
        /// <param name="appId">Your app ID.</param>
        /// <param name="launchPlatComm">If set to <c>true</c> launch platcomm, if it is not already running.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="appId" /> is <c>null</c>.</exception>
        public MmfConnectedPlatformsEx(string appId, bool launchPlatComm = true) : base(CreateConnectedPlatforms(appId, launchPlatComm))
        {
        }

        private static IConnectedPlatformsClient CreateConnectedPlatforms(string appId, bool launchPlatComm)
        {
            // The check runs here rather than in the constructor body because this method executes
            // before the base constructor, so a null appId fails before any service launch or
            // client creation.
            if (appId == null)
                throw new ArgumentNullException("appId");

            // The launcher runs before the client is built, so a requested service is already
            // started when the client first connects.
            if (launchPlatComm)
            {
                IPlatCommLauncher platCommLauncher = new PlatCommLauncher();
                platCommLauncher.EnsureExists();
            }

            // The client is always bound to the local platform name.
            return new MmfConnectedPlatformsClient(appId, PlatformManager.LocalPlatformName);
        }

        IEnumerable<Platform> IConnectedPlatforms.GetConnectedPlatforms()
        {
            // ToList materializes the wrapped platforms once, so callers get a fixed snapshot
            // instead of a query that would re-read the platform list on every enumeration.
            return base.GetConnectedPlatforms().Select(pi => (Platform)new PlatformEx(pi.Id, pi.AvailableConnectionTypes, pi.PlatformType)).ToList();
        }
    }
}
