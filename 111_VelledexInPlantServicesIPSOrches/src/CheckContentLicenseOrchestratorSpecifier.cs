/*
 * Bundles a platform id, a destination URI string, a Content array and a PreRegister flag on top
 * of OrchestratorSpecifierBase; PreRegister defaults to false.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckContentLicenseOrchestratorSpecifier: OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public string DestinationUri { get; set; }
        public Content[] Contents { get; set; }
        public bool PreRegister { get; set; }
    }
}
