/*
 * Carries one Content object, a platform id, a destination URI string, a RegistrationFile array
 * and a target-location string on top of OrchestratorSpecifierBase.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class ExportContentsFromCloudOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        /// <summary>
        /// A single Content, not an array, even though the matching result type returns an array of
        /// Contents.
        /// </summary>
        public Content Content { get; set; }
        public string PlatformId { get; set; }
        public string DestinationUri { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
        public string ContentTargetLocation { get; set; }
    }
}
