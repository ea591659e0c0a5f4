using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    /// <summary>
    /// Represents the result of executing a query for content within a local content cache
    /// </summary>
    public class ViewLocalContentsOrchestratorResult : OrchestratorResultBase
    {
        /// <summary>
        /// Gets or sets the array that contains the FDTs that match the user's criteria
        /// </summary>
        public Content[] Contents { get; set; }

        /// <summary>
        /// Gets or sets the array that containst the registration files that match the user's criteria
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
