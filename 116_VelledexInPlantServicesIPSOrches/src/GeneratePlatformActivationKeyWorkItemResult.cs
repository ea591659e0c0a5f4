/*
 * Result of the activation-key work item: inherited status plus the first content item from the
 * reply.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GeneratePlatformActivationKeyWorkItemResult : OrchestratorWorkItemResultBase
    {
        public Content Content { get; set; }
    }
}
