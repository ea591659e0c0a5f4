/*
 * Result of a content download for export: the downloaded contents plus the registration files and
 * target location passed through from the request.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class DownloadContentForExportWorkItemResult : OrchestratorWorkItemResultBase
    {
        public Content[] Contents { get; set; }

        public RegistrationFile[] RegistrationFiles { get; set; }

        public string ContentTargetLocation { get; set; }
    }
}
