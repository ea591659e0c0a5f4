/*
 * Presets PlatformId and PlatformType to null and returns one step,
 * GetPlatformProductPicklistWorkItem. No Contents entry exists here, so reading that key through
 * the base indexer throws.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class GetPlatformProductPicklistWorkflowGraph : WorkflowGraphBase
    {
        public GetPlatformProductPicklistWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"PlatformId",null},
				{"PlatformType",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetPlatformProductPicklistWorkItem"},
			};
        }
    }
}
