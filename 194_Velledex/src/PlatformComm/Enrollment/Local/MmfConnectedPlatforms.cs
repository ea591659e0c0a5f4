/*
 * Builds a connected-platforms object for the local platform over a client created from the given
 * app id, optionally calling a launcher's EnsureExists first. The static factory runs before the
 * base constructor, so the argument check and launch happen before the client reaches the base
 * class.
 */
using System;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.Enrollment;

namespace Velledex.PlatformComm.Enrollment.Local
{
    /// <summary>
    /// MMF base class (XP, Win7, CE)
    /// </summary>
    public class MmfConnectedPlatforms : ConnectedPlatformsBase
    {
        /// <summary>
        /// MmfConnectedPlatforms Constructor 
        /// </summary>
        public MmfConnectedPlatforms(string appId, bool launchPlatComm = true) : base(CreateConnectedPlatforms(appId, launchPlatComm)) { }
        #region Local Methods
        /// <summary>
        /// Runs inside the base-constructor call, so it must be static and cannot use instance
        /// state.
        /// </summary>
        private static IConnectedPlatformsClient CreateConnectedPlatforms(string appId, bool launchPlatComm)
        {
            // Throws before any launch is attempted.
            if (appId == null) throw new ArgumentNullException("appId");

            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (launchPlatComm)
            {
                IPlatCommLauncher launcher = new PlatCommLauncher();
                // Skipped when launchPlatComm is false; it defaults to true.
                launcher.EnsureExists();
            }
            
            return new MmfConnectedPlatformsClient(appId, PlatformManager.LocalPlatformName);
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
        }
        #endregion
    }
}
