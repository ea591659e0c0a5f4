/*
 * Presets a single Contents key and returns the one-name list ImportContentsWorkItem, built anew
 * on each call so that a caller's edits do not carry over.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class ImportContentsWorkflowGraph : WorkflowGraphBase
    {
        public ImportContentsWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"ImportContentsWorkItem"},
			};
        }
    }
}
