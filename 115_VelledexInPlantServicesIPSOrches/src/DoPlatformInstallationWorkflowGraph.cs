/*
 * Presets four result keys and lists four steps: NotifyPlatformToInstallContentWorkItem,
 * GetPlatformRegistrationFileWorkItem, SubmitPlatformRegistrationFileWorkItem, then
 * SubmitInstallStatusWorkItem. In this list, getting the registration file precedes submitting it.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class DoPlatformInstallationWorkflowGraph : WorkflowGraphBase
    {
        public DoPlatformInstallationWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"Contents",null},
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"NotifyPlatformToInstallContentWorkItem"},
				{"GetPlatformRegistrationFileWorkItem"},
				{"SubmitPlatformRegistrationFileWorkItem"},
				{"SubmitInstallStatusWorkItem"},
			};
        }
    }
}
