/*
 * Extends OrchestratorResultBase with a Content array and a RegistrationFile array; the two are
 * independent and may differ in length or be null.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ImportContentsOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
