using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Notify Platform to Install Content Work Item Specifier Class
    /// </summary>
    public class NotifyPlatformToInstallContentWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        #region Properties

        /// <summary>
        /// Platform Id
        /// </summary>
        public string PlatformId { get; set; }

        /// <summary>
        /// Contents
        /// </summary>
        public Content[] Contents { get; set; }

        /// <summary>
        /// Registration file
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }
        #endregion Properties
    }
}
