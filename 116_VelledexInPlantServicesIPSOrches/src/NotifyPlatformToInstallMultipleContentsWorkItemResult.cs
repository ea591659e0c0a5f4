using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// NotifyPlatformToInstallMultipleContentsWorkItemResult class
    /// </summary>
    public class NotifyPlatformToInstallMultipleContentsWorkItemResult : OrchestratorWorkItemResultBase
    {
    }
}
