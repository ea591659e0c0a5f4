/*
 * Extends OrchestratorResultBase with one RegistrationFile property that is null until assigned;
 * the class holds no other state.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPlatformUninstallationOrchestratorResult : OrchestratorResultBase
    {
        public RegistrationFile RegistrationFile { get; set; }
    }
}
