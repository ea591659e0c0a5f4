/*
 * Extends OrchestratorResultBase with one RegistrationFile property that starts as null; it has
 * the same shape as the offline activation result.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ActivatePlatformOrchestratorResult : OrchestratorResultBase
    {
        public RegistrationFile RegistrationFile { get; set; }
    }
}
