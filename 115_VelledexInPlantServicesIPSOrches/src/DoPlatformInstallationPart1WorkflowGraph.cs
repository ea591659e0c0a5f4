/*
 * Defines a workflow graph with the same single work item as the component installation graph, but
 * its Results dictionary starts with only four null entries and has no PlatformType key.
 */
#region Using Directives

using Velledex.InPlant.Services.IPS.OrchestratorWorkflow;
using System.Collections.Generic;

#endregion Using Directives

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
#region DoPlatformInstallationPart1WorkflowGraph Class

public class DoPlatformInstallationPart1WorkflowGraph : WorkflowGraphBase
{
    #region Constructors

    public DoPlatformInstallationPart1WorkflowGraph()
     {
        this.Results = new Dictionary<string, object>
            {
                {"Contents",null},
                {"RegistrationFile",null},
                {"RegistrationFiles",null},
                {"PlatformId",null}
            };
     }
     #endregion 

     #region Public Methods
     public override List<string> GetOrchestratorWorkflow()
     {
        var workFlow = new List<string>();

        // A new list is built on every call, so a caller can change the returned list without
        // affecting later calls.
        workFlow.Add("NotifyPlatformToInstallContentWorkItem");
            
        return workFlow;
     }

    #endregion

}
#endregion
}
