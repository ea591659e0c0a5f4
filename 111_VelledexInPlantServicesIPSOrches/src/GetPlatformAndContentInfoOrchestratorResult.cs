/*
 * Extends OrchestratorResultBase with one RegistrationFile and a Content array; both are
 * independent auto-properties that start as null.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetPlatformAndContentInfoOrchestratorResult : OrchestratorResultBase
    {
        public RegistrationFile RegistrationFile { get; set; }
        public Content[] Contents { get; set; }
    }
}
