using System;

namespace Velledex.InPlant.Services.IPS.Orchestrator.Interfaces
{
    /// <summary>
    /// The State request specification indicates state can be checked.
    /// </summary>
    public abstract class OrchestratorSpecifierBase
    {
        /// <summary>
        /// Gets or sets the GUID for the service requestId affected
        /// </summary>
        public Guid ServiceRequestId { get; set; }
    }
}
