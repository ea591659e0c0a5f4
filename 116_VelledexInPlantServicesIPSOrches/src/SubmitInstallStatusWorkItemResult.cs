/*
 * Result of the install-status work item: the Status built from the Dordanor response, plus the
 * specifier's platform id, contents and registration file, copied back unchanged.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class SubmitInstallStatusWorkItemResult : OrchestratorWorkItemResultBase
    {
        #region Properties

        public string PlatformId { get; set; }
        public Content[] Contents { get; set; }
        public RegistrationFile RegistrationFile { get; set; }
        #endregion
    }
}
