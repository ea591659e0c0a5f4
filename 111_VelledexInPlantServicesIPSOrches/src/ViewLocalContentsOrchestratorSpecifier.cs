using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    /// <summary>
    /// Specifies the required criteria to execute a query for content within a local content cache
    /// </summary>
    public class ViewLocalContentsOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        /// <summary>
        /// Gets or sets the platform ID for which contents does the user want to view
        /// </summary>
        public string PlatformId { get; set; }

        /// <summary>
        /// Gets or sets the content source location of the local content cache
        /// </summary>
        public string ContentSourceLocation { get; set; }

        /// <summary>
        /// Gets or sets the registration file matching criteria
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }
    }
}
