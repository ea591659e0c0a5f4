using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// NotifyPlatformToInstallMultipleContentsWorkItemSpecifier class
    /// </summary>
    public class NotifyPlatformToInstallMultipleContentsWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        #region Properties

        /// <summary>
        /// PlatformId property
        /// </summary>
        public string PlatformId { get; set; }

        /// <summary>
        /// Contents Property
        /// </summary>
        public Content[] Contents { get; set; }
        #endregion Properties
    }
}
