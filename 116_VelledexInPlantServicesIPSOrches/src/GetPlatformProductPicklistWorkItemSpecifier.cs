using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetPlatformProductPicklistWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Sent to the DORDANOR as the platform serial number.
        /// </summary>
        public string PlatformId { get; set; }
        /// <summary>
        /// Passed through unchanged into the result.
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }
    }
}
