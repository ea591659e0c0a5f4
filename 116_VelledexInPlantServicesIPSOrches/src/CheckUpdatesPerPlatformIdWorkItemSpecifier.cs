/*
 * Input for an update check across several platform ids, with a license-check flag and the
 * registration files to use for it.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class CheckUpdatesPerPlatformIdWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string[] PlatformIds { get; set; }

        public bool CheckLicense { get; set; }

        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
