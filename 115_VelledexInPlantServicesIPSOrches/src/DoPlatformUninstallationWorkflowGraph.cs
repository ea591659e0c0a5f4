/*
 * Presets ContentIds rather than Contents, plus the registration and PlatformId keys, and lists
 * three steps. GetPlatformRegistrationFileWorkItem comes last, after
 * NotifyPlatformToUninstallContentWorkItem and SubmitUninstallStatusWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class DoPlatformUninstallationWorkflowGraph : WorkflowGraphBase
    {
        public DoPlatformUninstallationWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"ContentIds",null},
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"NotifyPlatformToUninstallContentWorkItem"},
				{"SubmitUninstallStatusWorkItem"},
				{"GetPlatformRegistrationFileWorkItem"},
			};
        }
    }
}
