/*
 * Combines a platform id, a Content array and one RegistrationFile on top of
 * OrchestratorSpecifierBase; each property is an unchecked auto-property that starts as null.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DcDownloadAndInstallOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        public Content[] Contents { get; set; }
        public RegistrationFile RegistrationFile { get; set; }
    }
}
