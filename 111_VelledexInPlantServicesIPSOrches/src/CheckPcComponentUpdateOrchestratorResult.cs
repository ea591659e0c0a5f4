/*
 * Extends OrchestratorResultBase with two separate Content arrays and one RegistrationFile;
 * Contents and LocalContents are independent references, and each starts as null.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckPcComponentUpdateOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
        public RegistrationFile RegistrationFile { get; set; }
        public Content[] LocalContents { get; set; }
    }
}
