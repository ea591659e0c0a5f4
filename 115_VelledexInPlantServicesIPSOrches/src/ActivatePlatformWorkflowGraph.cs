/*
 * Presets five result keys to null and lists six work-item names in order;
 * GetPlatformRegistrationFileWorkItem appears both first and fifth, so a consumer of the list
 * meets that name twice.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class ActivatePlatformWorkflowGraph : WorkflowGraphBase
    {
        public ActivatePlatformWorkflowGraph()
        {
            // No ActivationKey entry is preset here, so reading that key through the base indexer
            // throws KeyNotFoundException.
            Results = new Dictionary<string, dynamic>() {
				{"Content",null},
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
				{"GeneratePlatformActivationKeyWorkItem"},
				{"DownloadContentWorkItem"},
				{"NotifyPlatformToInstallContentWorkItem"},
				{"GetPlatformRegistrationFileWorkItem"},
				{"SubmitPlatformRegistrationFileWorkItem"},
			};
        }
    }
}
