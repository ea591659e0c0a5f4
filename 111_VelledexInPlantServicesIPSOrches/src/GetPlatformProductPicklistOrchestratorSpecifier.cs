/*
 * Adds a PlatformId and a CheckLicense flag to OrchestratorSpecifierBase; the flag defaults to
 * false.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetPlatformProductPicklistOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public bool CheckLicense { get; set; }
    }
}
