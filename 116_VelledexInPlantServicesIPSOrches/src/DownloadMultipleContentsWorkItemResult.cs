/*
 * Work item result that adds the contents mapped back from a content download reply to the base
 * result.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Content = Velledex.InPlant.Common.DataTransferObjects.Content;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class DownloadMultipleContentsWorkItemResult : OrchestratorWorkItemResultBase
    {
        public Content[] Contents { get; set; }
    }
}
