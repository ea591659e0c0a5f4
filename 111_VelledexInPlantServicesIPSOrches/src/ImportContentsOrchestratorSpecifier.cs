/*
 * Adds a Content array and a RegistrationFile array to OrchestratorSpecifierBase, mirroring the
 * result's two properties without tying them together.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ImportContentsOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public Content[] Contents { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
