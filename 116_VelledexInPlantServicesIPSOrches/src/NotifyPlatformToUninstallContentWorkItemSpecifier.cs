using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Specifies Work item specifier for notifying 
    /// platform to uninstall content
    /// </summary>
    public class NotifyPlatformToUninstallContentWorkItemSpecifier 
        : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Passed through unchanged as the target platform of the uninstall request; ContentIds is
        /// not read by the uninstall work item, only Contents.
        /// </summary>
        public string PlatformId { get; set; }
        /// <summary>
        /// <para> Gets or sets a list of content identifiers</para>
        /// <para> to uninstall </para>
        /// </summary>
        public string[] ContentIds { get; set; }

        /// <summary>
        /// <para> Gets or sets a list of content </para>
        /// <para> to uninstall </para>
        /// </summary>
        public Content[] Contents { get; set; }
    }
}
