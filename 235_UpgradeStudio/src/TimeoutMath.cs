using System;
using System.Collections.Generic;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace UpgradeStudio
{
    /// <summary>
    /// Time limits of a platform installation, from the InstallBaseRequestTimeout and
    /// ContentInstallationRequestTimeout settings (seconds): phase 1 sends and installs the
    /// contents, the restart waits for the platform to come back, phase 2 registers what was
    /// installed.
    /// </summary>
    public static class TimeoutMath
    {
        public static TimeSpan InstallPhase1Timeout(List<IContent> contents)
        {
            var count = contents == null ? 0 : contents.Count;
            return TimeSpan.FromSeconds(ApplicationConstants.Timeout.InstallBaseRequestTimeout
                                        + (double)ApplicationConstants.Timeout.ContentInstallationRequestTimeout * count);
        }

        public static TimeSpan InstallRestartTimeout(List<IContent> contents)
        {
            return TimeSpan.FromSeconds(ApplicationConstants.Timeout.ContentInstallationRequestTimeout);
        }

        public static TimeSpan InstallPhase2Timeout()
        {
            return TimeSpan.FromSeconds(ApplicationConstants.Timeout.InstallBaseRequestTimeout);
        }
    }
}
