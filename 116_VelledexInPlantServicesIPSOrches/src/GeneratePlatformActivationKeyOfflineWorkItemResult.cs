using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GeneratePlatformActivationKeyOfflineWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// Holds the generated offline activation key content, or an empty Content when the
        /// response had none.
        /// </summary>
        public Content Content { get; set; } //set the content of activation key for offline platforms
    }
}
