/*
 * Presets five result keys and lists four steps, with RetrievePlatformsSwappablesWorkItem between
 * getting and submitting the registration file. RegisterPlatformInstallWorkflowGraph repeats these
 * four after an extra leading SubmitUninstallStatusWorkItem and omits the PlatformId key.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class DoPlatformRegistrationWorkflowGraph : WorkflowGraphBase
    {
        public DoPlatformRegistrationWorkflowGraph()
        {
            Results = new Dictionary<string, dynamic>() {
				{"RegistrationFile",null},
				{"RegistrationFiles",null},
				{"Contents",null},
				{"Content",null},
				{"PlatformId",null},
			};
        }

        public override List<string> GetOrchestratorWorkflow()
        {
            return new List<string>() {
				{"GetPlatformRegistrationFileWorkItem"},
				{"RetrievePlatformsSwappablesWorkItem"},
				{"SubmitPlatformRegistrationFileWorkItem"},
				{"SubmitInstallStatusWorkItem"},
			};
        }
    }
}
