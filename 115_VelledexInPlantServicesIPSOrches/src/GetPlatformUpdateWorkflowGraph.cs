/*
 * Presets the singular Content key, not Contents, plus PlatformId, and lists only
 * DownloadContentWorkItem, a name that both activation graphs also include.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class GetPlatformUpdateWorkflowGraph : WorkflowGraphBase
    {
        public GetPlatformUpdateWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Content",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"DownloadContentWorkItem"},
			};
        }
    }
}
