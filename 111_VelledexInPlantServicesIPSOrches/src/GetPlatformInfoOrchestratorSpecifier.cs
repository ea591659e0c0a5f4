/*
 * Adds a single PlatformId string to OrchestratorSpecifierBase without validation, so null or
 * empty ids pass through unchanged.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetPlatformInfoOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
    }
}
