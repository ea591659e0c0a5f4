/*
 * Carries a platform id, a Content array and an incoming RegistrationFile on top of
 * OrchestratorSpecifierBase; the result type returns a RegistrationFile of its own.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPlatformRegistrationOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public Content[] Contents { get; set; }
        public RegistrationFile RegistrationFile { get; set; }
    }
}
