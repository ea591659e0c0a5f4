using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Encapsulates response from work item
    /// </summary>
    public class ProcessPlatformListWorkItemResult 
        : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// <para> Gets or sets an array of platform identifiers</para>
        /// <para> that got connected</para>
        /// </summary>
        public string[] ConnectedPlatformIds { get; set; }

        /// <summary>
        /// <para> Gets or sets an array of platform identifiers</para>
        /// <para> that got disconnected</para>
        /// </summary>
        public string[] DisconnectedPlatformIds { get; set; }
    }
}
