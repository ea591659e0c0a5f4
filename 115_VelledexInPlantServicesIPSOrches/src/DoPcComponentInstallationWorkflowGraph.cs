/*
 * Defines a workflow graph whose constructor seeds the inherited Results dictionary with five
 * named entries, each set to null, and whose workflow list holds a single work-item name.
 */
#region Using Directives

using Velledex.InPlant.Services.IPS.OrchestratorWorkflow;
using System.Collections.Generic;

#endregion Using Directives

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
#region DoPcComponentInstallationWorkflowGraph Class

public class DoPcComponentInstallationWorkflowGraph : WorkflowGraphBase
{
    #region Constructors

        public DoPcComponentInstallationWorkflowGraph()
        {
            // Each instance gets its own new dictionary, and adding the same key twice in this
            // initializer would throw ArgumentException at construction.
            this.Results = new Dictionary<string, object>
            {
                { "Contents",null},
                { "RegistrationFile",null},
                { "RegistrationFiles",null},
                { "PlatformId",null},
                { "PlatformType",null}
            };
        }

        #endregion

        #region Public Methods
        public override List<string> GetOrchestratorWorkflow()
        {
            var workFlow = new List<string>();

            workFlow.Add("NotifyPlatformToInstallContentWorkItem");

            return workFlow;
        }

        #endregion
    }
    #endregion
}
