/*
 * Presets a single Contents key and returns the one step ViewLocalContentsWorkItem, a name
 * distinct from the ViewPlatformLocalContentsWorkItem named in other graphs.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class ViewLocalContentsWorkflowGraph : WorkflowGraphBase
    {
        public ViewLocalContentsWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"ViewLocalContentsWorkItem"},
			};
        }
    }
}
