/*
 * Input for the export work item, which casts its specifier to this type before building the
 * DORDANOR request.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class ExportContentsWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Must not be null, since it is copied with ToList into the request's install base.
        /// </summary>
        public Content[] Contents { get; set; }
        public RegistrationFile[] RegistrationFiles { get; set; }
        public string ContentTargetLocation { get; set; }
    }
}
