/*
 * Presets a single Contents key and returns the one-name list ExportContentsWorkItem; reading any
 * other key through the base indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class ExportContentsWorkflowGraph : WorkflowGraphBase
    {
        public ExportContentsWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"ExportContentsWorkItem"},
			};
        }
    }
}
