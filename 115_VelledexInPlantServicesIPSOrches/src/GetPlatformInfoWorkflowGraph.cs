/*
 * Presets PlatformId and RegistrationFile to null and returns the single step
 * GetPlatformRegistrationFileWorkItem in a list built on each call.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class GetPlatformInfoWorkflowGraph : WorkflowGraphBase
    {
        public GetPlatformInfoWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"PlatformId",null},
				{"RegistrationFile",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetPlatformRegistrationFileWorkItem"},
			};
        }
    }
}
