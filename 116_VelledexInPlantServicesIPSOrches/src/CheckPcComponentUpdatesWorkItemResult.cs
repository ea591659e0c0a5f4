using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Output of the component update check: targeted contents from the service plus the PC's
    /// registration file and installed contents as supplied.
    /// </summary>
    public class CheckPcComponentUpdatesWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// Gets or sets the contents.
        /// </summary>
        /// <value>The contents.</value>
        public Content[] Contents { get; set; }
        /// <summary>
        /// Gets or set the registration file
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }

        /// <summary>
        /// Gets or sets the LocalContents.
        /// </summary>
        /// <value>The contents.</value>
        public Content[] LocalContents { get; set; }
    }
}
