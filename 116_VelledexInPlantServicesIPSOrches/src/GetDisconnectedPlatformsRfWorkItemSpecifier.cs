/*
 * Input for the disconnected-platform work item: the IDs of platforms that need default
 * registration files.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetDisconnectedPlatformsRfWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string[] DisconnectedPlatformIds { get; set; }
    }
}
