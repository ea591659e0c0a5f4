/*
 * Adds a PlatformId, a target-location string and one Content object to OrchestratorSpecifierBase;
 * each is an unchecked auto-property that defaults to null.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetPlatformUpdateOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public string ContentTargetLocation { get; set; }
        public Content Content { get; set; }

    }
}
