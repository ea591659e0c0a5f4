/*
 * Adds a single PlatformId string to OrchestratorSpecifierBase, with no validation, so it may hold
 * null.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ActivatePlatformOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
    }
}
