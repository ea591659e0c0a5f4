/*
 * Adds a Content array, a RegistrationFile array and a target-location string to
 * OrchestratorSpecifierBase; the location is a plain string with no format enforced here.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ExportContentsOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public Content[] Contents { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
        public string ContentTargetLocation { get; set; }
    }
}
