/*
 * Adds a PlatformId string and a Content array to OrchestratorSpecifierBase; both are unchecked
 * and start as null.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPlatformInstallationOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public Content[] Contents { get; set; }
    }
}
