using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Encapsulates response from work item
    /// </summary>
    public class NotifyPlatformToUninstallContentWorkItemResult : OrchestratorWorkItemResultBase
    {
        
    }
}
