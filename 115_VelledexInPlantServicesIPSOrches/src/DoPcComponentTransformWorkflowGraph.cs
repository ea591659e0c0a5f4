/*
 * Presets Contents and PlatformId to null and returns one work-item name,
 * TransformCmsPackageWorkItem, in a list built anew on each call.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class DoPcComponentTransformWorkflowGraph : WorkflowGraphBase
    {
        public DoPcComponentTransformWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"TransformCmsPackageWorkItem"},
			};
        }
    }
}
