using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Content = Velledex.InPlant.Common.DataTransferObjects.Content;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Input for the download work item; Contents must not be null, and RegistrationFile may be
    /// null.
    /// </summary>
    public class DownloadMultipleContentsWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Platform Id: Typically Serial Number of a platform.  In some cases CN can be used.
        /// </summary>
        public string PlatformId { get; set; }
        /// <summary>
        /// Contents to Download
        /// </summary>
        public Content[] Contents { get; set; }
        /// <summary>
        /// Informaton for each contents that is getting downloaded
        /// </summary>
        public InPlant.Common.DataTransferObjects.RegistrationFile RegistrationFile { get; set; }
        /// <summary>
        /// Local file directory path where content is to be stored
        /// </summary>
        public string ContentTargetLocation { get; set; }
    }
}
