using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// ImportContentsWorkItemRequest
    /// </summary>
    public class ImportContentsWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Contents
        /// </summary>
        public Content[] Contents { get; set; }

        /// <summary>
        /// RegistrationFiles
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }

        /// <summary>
        /// Location
        /// </summary>
        public string Location { get; set; }
    }
}
