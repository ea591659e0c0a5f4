/*
 * Presets four result keys, including the registration file slots, yet lists only
 * NotifyPlatformToInstallContentWorkItem; DoPlatformInstallationWorkflowGraph uses the same keys
 * and first step, then adds three more.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public class DcDownloadAndInstallWorkflowGraph : WorkflowGraphBase
    {
        public DcDownloadAndInstallWorkflowGraph()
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
			};
        }
    }
}
