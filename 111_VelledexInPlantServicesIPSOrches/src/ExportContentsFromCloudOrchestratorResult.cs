/*
 * Extends OrchestratorResultBase with a Content array and a RegistrationFile array, each null
 * until set and unrelated in length.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ExportContentsFromCloudOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
