/*
 * Keys its results by PlatformIds, ConnectedPlatformIds and DisconnectedPlatformIds in place of a
 * single PlatformId slot, and lists GetCachedPlatformsRfWorkItem before CheckUpdatesWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class CheckPlatformsUpdateWorkflowGraph : WorkflowGraphBase
    {
        public CheckPlatformsUpdateWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"PlatformIds",null},
				{"ConnectedPlatformIds",null},
				{"DisconnectedPlatformIds",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetCachedPlatformsRfWorkItem"},
				{"CheckUpdatesWorkItem"},
			};
        }
    }
}
