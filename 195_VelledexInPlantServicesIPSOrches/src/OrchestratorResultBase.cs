using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator.Interfaces
{
    /// <summary>
    /// The IOrchestrator result base indicates state can be checked.
    /// </summary>
    public abstract class OrchestratorResultBase
    {
        /// <summary>
        /// Gets or sets a value for the status requested indicating current status at the time processed
        /// </summary>
        public Velledex.InPlant.Common.Status.Status Status { get; set; }            
    }
}
