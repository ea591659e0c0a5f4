/*
 * Presets four result keys to null and returns two work-item names in order,
 * GetPlatformRegistrationFileWorkItem then CheckUpdatesWorkItem; CheckPlatformsUpdateWorkflowGraph
 * shares the second name but opens with GetCachedPlatformsRfWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class CheckPlatformUpdateWorkflowGraph : WorkflowGraphBase
    {
        public CheckPlatformUpdateWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetPlatformRegistrationFileWorkItem"},
				{"CheckUpdatesWorkItem"},
			};
        }
    }
}
