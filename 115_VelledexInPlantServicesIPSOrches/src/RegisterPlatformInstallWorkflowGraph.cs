/*
 * Presets registration and content keys but no PlatformId, and lists five steps starting with
 * SubmitUninstallStatusWorkItem. The remaining four match DoPlatformRegistrationWorkflowGraph and
 * end with SubmitInstallStatusWorkItem.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class RegisterPlatformInstallWorkflowGraph : WorkflowGraphBase
    {
        public RegisterPlatformInstallWorkflowGraph()
        {
            // PlatformId is not among these four keys, so reading it through the base indexer
            // throws KeyNotFoundException.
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
				{"RetrievePlatformsSwappablesWorkItem"},
				{"SubmitPlatformRegistrationFileWorkItem"},
				{"SubmitInstallStatusWorkItem"},
			};
        }
    }
}
