/*
 * Extends OrchestratorResultBase with one RegistrationFile property that is null until assigned;
 * no logic lives in the class.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPlatformRegistrationOrchestratorResult : OrchestratorResultBase
    {
        public RegistrationFile RegistrationFile { get; set; }
    }
}
