/*
 * Extends OrchestratorResultBase with a Content array and a RegistrationFile array; the two are
 * set independently and may differ in length.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ExportContentsOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
