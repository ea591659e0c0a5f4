using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Notify Platform to Install Content Work Item Result class.
    /// </summary>
    public class NotifyPlatformToInstallContentWorkItemResult : OrchestratorWorkItemResultBase
    {
        #region Properties

        /// <summary>
        /// Registration file
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }
        #endregion Properties
    }
}
