using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// ImportContentsWorkItemResult
    /// </summary>
    public class ImportContentsWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// Contents
        /// </summary>
        public Content[] Contents { get; set; }

        /// <summary>
        /// RegistrationFile
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
