/*
 * Adds two string inputs, PlatformId and ActivationKey, to OrchestratorSpecifierBase; neither
 * value is checked here, so null or empty is accepted.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ActivatePlatformOfflineOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public string ActivationKey { get; set; }
    }
}
