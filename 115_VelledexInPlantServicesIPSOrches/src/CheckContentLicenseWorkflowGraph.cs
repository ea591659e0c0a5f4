/*
 * Presets only Contents and PlatformId to null and returns a one-name list,
 * CheckContentLicenseWorkItem, built anew on each call.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class CheckContentLicenseWorkflowGraph : WorkflowGraphBase
    {
        public CheckContentLicenseWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"CheckContentLicenseWorkItem"},
			};
        }
    }
}
