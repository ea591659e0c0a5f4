/*
 * Input that the install-status work item casts its specifier to. PlatformId becomes the system id
 * and serial number of the reported install base, Contents supplies the packages, and
 * RegistrationFile is copied into the result.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class SubmitInstallStatusWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        #region Properties

        public string PlatformId { get; set; }
        public Content[] Contents {get ;set;}
        public RegistrationFile RegistrationFile { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }

        #endregion
    }
}
