/*
 * Registers the upgrade component under the upgrade process name. Its Run only checks that a
 * request receiver was supplied, and throws otherwise.
 */
using System;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Services.Platform.Upgrade;

namespace UpgradeStudio.HostedProcesses
{
    public class UpgradeServiceManager : IHostProcessManager
    {
        public const string AppMutexName = "UpgradeStudio";
    
        private UpgradeRequestReceiver _upgradeRequestReceiver;
        private RegistrySettings _settings;

        public UpgradeServiceManager(UpgradeRequestReceiver requestReceiver)
        {
            _upgradeRequestReceiver = requestReceiver;
        }

        public string GetProcessName()
        {
            return ApplicationConstants.ProcessNames.UPGRADEPROCESSNAME;
        }

        public async Task Run()
        {
            // Task.Delay(0) returns an already completed task, so execution continues
            // synchronously here.
            await Task.Delay(0);

            // A null receiver surfaces as an exception, which the loops in HostsManager pass on to
            // their caller.
            if (_upgradeRequestReceiver == null)
            {
                throw new Exception("An error occurred while running Upgrade component");
            }
        }

    }
}
