/*
 * Holds the export work item's output: contents and registration files from the DORDANOR response,
 * plus the inherited status.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class ExportContentsWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// The export work item fills both arrays; they are empty rather than null when the
        /// response has no payload.
        /// </summary>
        public Content[] Contents { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
