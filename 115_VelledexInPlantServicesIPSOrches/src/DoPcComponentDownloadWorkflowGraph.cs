/*
 * Presets five result keys, including PlatformType, which only
 * GetPlatformProductPicklistWorkflowGraph also declares, and lists the single step
 * DownloadMultipleContentsWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class DoPcComponentDownloadWorkflowGraph : WorkflowGraphBase
    {
        public DoPcComponentDownloadWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"PlatformId",null},
				{"PlatformType",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"DownloadMultipleContentsWorkItem"},
			};
        }
    }
}
