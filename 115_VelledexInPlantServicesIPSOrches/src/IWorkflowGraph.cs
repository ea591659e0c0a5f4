using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow.Interfaces
{
    /// <summary>
    /// One orchestrator operation: the names of its work items in the order they run, and the
    /// results the items pass on to each other.
    /// </summary>
    public interface IWorkflowGraph
    {
        /// <summary>
        /// Results by name, seeded by the graph and filled as the work items complete.
        /// </summary>
        IDictionary<string, dynamic> Results { get; set; }

        dynamic this[string key] { get; set; }

        /// <summary>
        /// The work item names, in the order they run.
        /// </summary>
        List<string> GetOrchestratorWorkflow();
    }
}
