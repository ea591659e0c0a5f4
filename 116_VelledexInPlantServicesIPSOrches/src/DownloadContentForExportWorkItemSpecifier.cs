/*
 * Input for a content download for export: one platform id and one content item to request, plus
 * registration files and a target location carried through to the result.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class DownloadContentForExportWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string PlatformId { get; set; }

        public Content Content { get; set; }

        public RegistrationFile[] RegistrationFiles { get; set; }

        public string ContentTargetLocation { get; set; }
    }
}
