/*
 * Adds PlatformId, PlatformType and a Content array to OrchestratorSpecifierBase; its fields match
 * the download specifier, though the two types are unrelated.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPcComponentInstallationOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public string PlatformType { get; set; }
        public Content[] Contents { get; set; }
    }
}
