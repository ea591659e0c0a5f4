/*
 * Presets the same four keys as RegisterPlatformInstallWorkflowGraph but lists only its first two
 * steps: SubmitUninstallStatusWorkItem, then GetPlatformRegistrationFileWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class RegisterPlatformUnInstallWorkflowGraph : WorkflowGraphBase
    {
        public RegisterPlatformUnInstallWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"Contents",null},
				{"Content",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"SubmitUninstallStatusWorkItem"},
				{"GetPlatformRegistrationFileWorkItem"},
			};
        }
    }
}
