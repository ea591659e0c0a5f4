/*
 * Presets Contents and PlatformId and lists only DownloadMultipleContentsWorkItem;
 * DoPcComponentDownloadWorkflowGraph lists the same step but also presets the registration and
 * PlatformType keys.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class GetPlatformMultipleUpdateWorkflowGraph : WorkflowGraphBase
    {
        public GetPlatformMultipleUpdateWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"DownloadMultipleContentsWorkItem"},
			};
        }
    }
}
