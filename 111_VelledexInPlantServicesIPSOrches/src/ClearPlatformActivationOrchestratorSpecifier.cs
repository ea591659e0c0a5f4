/*
 * Adds a single PlatformId string to OrchestratorSpecifierBase, without checks, so null passes
 * through unchanged.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ClearPlatformActivationOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
    }
}
