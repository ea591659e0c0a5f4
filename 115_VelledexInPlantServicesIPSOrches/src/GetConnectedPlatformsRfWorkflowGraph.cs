/*
 * Presets only RegistrationFiles and returns the single step GetConnectedPlatformsRfWorkItem; it
 * matches GetCachedPlatformsRfWorkflowGraph except for that one name.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class GetConnectedPlatformsRfWorkflowGraph : WorkflowGraphBase
    {
        public GetConnectedPlatformsRfWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"RegistrationFiles",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetConnectedPlatformsRfWorkItem"},
			};
        }
    }
}
