/*
 * Presets five result keys, including LocalContents, which no other graph here declares, and lists
 * three work items in order: GetPlatformRegistrationFileWorkItem,
 * ViewPlatformLocalContentsWorkItem, then CheckPcComponentUpdatesWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class CheckPcComponentUpdateWorkflowGraph : WorkflowGraphBase
    {
        public CheckPcComponentUpdateWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"LocalContents",null},
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetPlatformRegistrationFileWorkItem"},
				{"ViewPlatformLocalContentsWorkItem"},
				{"CheckPcComponentUpdatesWorkItem"},
			};
        }
    }
}
