/*
 * Presets PlatformId, RegistrationFile and Contents, without the plural RegistrationFiles slot,
 * and lists GetPlatformRegistrationFileWorkItem, then ViewPlatformLocalContentsWorkItem.
 * GetPlatformInfoWorkflowGraph has the same shape without the second step.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class GetPlatformAndContentInfoWorkflowGraph : WorkflowGraphBase
    {
        public GetPlatformAndContentInfoWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"PlatformId",null},
				{"RegistrationFile",null},
				{"Contents",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetPlatformRegistrationFileWorkItem"},
				{"ViewPlatformLocalContentsWorkItem"},
			};
        }
    }
}
