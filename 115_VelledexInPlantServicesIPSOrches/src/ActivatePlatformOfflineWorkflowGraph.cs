/*
 * Pairs a result dictionary, whose six keys the constructor presets to null, with a fixed list of
 * five work-item names; unlike ActivatePlatformWorkflowGraph it adds an ActivationKey slot and
 * opens with GeneratePlatformActivationKeyOfflineWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class ActivatePlatformOfflineWorkflowGraph : WorkflowGraphBase
    {
        public ActivatePlatformOfflineWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"ActivationKey",null},
				{"Content",null},
				{"Contents",null},
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            // Each call builds a new list, so a caller that edits the returned list does not
            // change what later calls return.
            return new List<string>() {
				{"GeneratePlatformActivationKeyOfflineWorkItem"},
				{"DownloadContentWorkItem"},
				{"NotifyPlatformToInstallContentWorkItem"},
				{"GetPlatformRegistrationFileWorkItem"},
				{"SubmitPlatformRegistrationFileWorkItem"},
			};
        }
    }
}
