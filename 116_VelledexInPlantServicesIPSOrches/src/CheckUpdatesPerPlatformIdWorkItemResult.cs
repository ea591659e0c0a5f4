/*
 * Result of a per-platform update check, carrying the content items found alongside the inherited
 * status.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class CheckUpdatesPerPlatformIdWorkItemResult : OrchestratorWorkItemResultBase
    {
        public Content[] Contents { get; set; }
    }
}
