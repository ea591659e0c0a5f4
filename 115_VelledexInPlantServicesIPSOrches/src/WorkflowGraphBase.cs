/*
 * Holds the state shared by the graphs: a string-keyed result dictionary, reachable whole through
 * Results or per key through the indexer. Each subclass overrides the abstract
 * GetOrchestratorWorkflow with its ordered work-item names.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkflow.Interfaces;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkflow
{
    public abstract class WorkflowGraphBase : IWorkflowGraph
    {
        #region Properties
        private IDictionary<string, dynamic> _result = new Dictionary<string, dynamic>();

        public IDictionary<string, dynamic> Results
        {
            get { return _result; }
            // Assigning replaces the backing dictionary outright, as the subclass constructors do,
            // so later indexer calls see only the new keys.
            set { _result = value; }
        }


        /// <summary>
        /// With a Dictionary behind it, reading an absent key throws KeyNotFoundException, while
        /// writing adds the entry or replaces it.
        /// </summary>
        public dynamic this[string key]
        {
            get { return _result[key]; }
            set { _result[key] = value; }
        }
        #endregion

        public abstract List<string> GetOrchestratorWorkflow();
    }
}
