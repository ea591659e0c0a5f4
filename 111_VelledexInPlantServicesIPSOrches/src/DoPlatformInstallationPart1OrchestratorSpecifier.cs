/*
 * Adds a PlatformId string and a Content array to OrchestratorSpecifierBase, with the same shape
 * as the full installation specifier.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPlatformInstallationPart1OrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public Content[] Contents { get; set; }
    }
}
