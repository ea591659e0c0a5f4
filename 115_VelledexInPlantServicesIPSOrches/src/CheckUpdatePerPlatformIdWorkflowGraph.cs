/*
 * Presets Contents and PlatformId to null and returns the single name
 * CheckUpdatesPerPlatformIdWorkItem; with no RegistrationFile entry, reading that key through the
 * base indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class CheckUpdatePerPlatformIdWorkflowGraph : WorkflowGraphBase
    {
        public CheckUpdatePerPlatformIdWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"CheckUpdatesPerPlatformIdWorkItem"},
			};
        }
    }
}
