/*
 * Input for the connected-platform work item: the platform IDs to query (an empty list triggers
 * USB discovery) and existing files to carry into the result.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetConnectedPlatformsRfWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string[] ConnectedPlatformIds { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
