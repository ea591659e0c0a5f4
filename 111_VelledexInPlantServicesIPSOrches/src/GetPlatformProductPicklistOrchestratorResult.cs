/*
 * Extends OrchestratorResultBase with a Picklist of Content and one RegistrationFile; both start
 * as null and are set independently.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetPlatformProductPicklistOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Picklist { get; set; }
        public RegistrationFile RegistrationFile { get; set; }
    }
}
