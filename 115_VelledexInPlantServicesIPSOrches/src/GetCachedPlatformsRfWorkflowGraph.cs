/*
 * Presets only RegistrationFiles and returns the single step GetCachedPlatformsRfWorkItem, the
 * same name that opens CheckPlatformsUpdateWorkflowGraph.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class GetCachedPlatformsRfWorkflowGraph : WorkflowGraphBase
    {
        public GetCachedPlatformsRfWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"RegistrationFiles",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetCachedPlatformsRfWorkItem"},
			};
        }
    }
}
