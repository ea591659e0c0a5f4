/*
 * Presets Contents, RegistrationFiles and ContentTargetLocation, the last declared by no other
 * graph here, and lists DownloadContentForExportWorkItem before ExportContentsWorkItem.
 * ExportContentsWorkflowGraph lists only the second step.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class ExportContentsFromCloudWorkflowGraph : WorkflowGraphBase
    {
        public ExportContentsFromCloudWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"RegistrationFiles",null},
				{"ContentTargetLocation",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"DownloadContentForExportWorkItem"},
				{"ExportContentsWorkItem"},
			};
        }
    }
}
