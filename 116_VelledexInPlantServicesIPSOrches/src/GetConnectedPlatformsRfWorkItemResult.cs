/*
 * Result of the connected-platform work item: the caller-supplied registration files plus the
 * files generated from platforms.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetConnectedPlatformsRfWorkItemResult : OrchestratorWorkItemResultBase
    {
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
