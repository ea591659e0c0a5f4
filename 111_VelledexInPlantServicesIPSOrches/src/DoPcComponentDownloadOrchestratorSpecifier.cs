/*
 * Adds PlatformId, PlatformType and a Content array to OrchestratorSpecifierBase; PlatformType is
 * a free-form string here, not constrained to any set of values.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPcComponentDownloadOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public string PlatformType { get; set; }
        public Content[] Contents { get; set; }
    }
}
