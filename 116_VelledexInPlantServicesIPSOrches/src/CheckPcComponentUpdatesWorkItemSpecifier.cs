using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Input to the component update check; only RegistrationFile and LocalContents are read during
    /// processing, and a null RegistrationFile or empty system id means no request is sent.
    /// </summary>
    public class CheckPcComponentUpdatesWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Gets or sets the serial number
        /// </summary>
        public string PlatformId { get; set; }

        /// <summary>
        /// Gets or sets the LocalContents for PC.
        /// </summary>
        public Content[] LocalContents { get; set; }
        /// <summary>
        /// Gets or set the registration file
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }
    }
}
