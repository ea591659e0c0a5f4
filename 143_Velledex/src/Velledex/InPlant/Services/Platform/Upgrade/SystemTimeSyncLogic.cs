/*
 * Syncs the system clock against a given host through SystemTimeProvider and logs any failure
 * before passing it on.
 */
using System;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class SystemTimeSyncLogic : ISystemTimeSyncLogic
    {
        private readonly ILog _log;

        public SystemTimeSyncLogic()
        {
            _log = LogManager.Logger;
        }

        public void SyncSystemTime(string syncHost)
        {
            _log.Trace("Sync'ing the system time. Host: {0}", syncHost);

            try
            {
                SystemTimeProvider.SyncSystemTime(syncHost);
            }
            catch (Exception ex)
            {
                _log.Error("An exception caught during the sync operation: {0}", ex);
                // The bare throw rethrows the original exception with its stack trace, so callers
                // still see the failure after it has been logged.
                throw;
            }

            _log.Trace("The system time has been sync'd");
        }
    }
}
