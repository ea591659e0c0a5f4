/*
 * Result of the disconnected-platform work item: one default registration file for each requested
 * ID, in request order.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetDisconnectedPlatformsRfWorkItemResult : OrchestratorWorkItemResultBase
    {
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
