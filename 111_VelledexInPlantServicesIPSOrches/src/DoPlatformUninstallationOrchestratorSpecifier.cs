/*
 * Adds a PlatformId plus both a ContentIds string array and a Content array to
 * OrchestratorSpecifierBase; nothing here keeps the two arrays consistent.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPlatformUninstallationOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public string[] ContentIds { get; set; }
        public Content[] Contents { get; set; }
    }
}
