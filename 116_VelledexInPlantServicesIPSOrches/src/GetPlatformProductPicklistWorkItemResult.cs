using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetPlatformProductPicklistWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// Empty, not null, when the DORDANOR returned no contents.
        /// </summary>
        public Content[] Picklist { get; set; }
        public RegistrationFile RegistrationFile { get; set; }
    }
}
