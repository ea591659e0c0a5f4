/*
 * Input for the offline activation key work item, which maps the platform ID and key into
 * registration information.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GeneratePlatformActivationKeyOfflineWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string PlatformId { get; set; }

        public string ActivationKey { get; set; }
    }
}
