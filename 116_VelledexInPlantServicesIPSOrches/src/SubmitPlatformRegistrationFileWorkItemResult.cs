/*
 * Result of the platform registration submission, carrying the selected platform registration file
 * alongside the inherited status.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class SubmitPlatformRegistrationFileWorkItemResult : OrchestratorWorkItemResultBase
    {
        public RegistrationFile RegistrationFile { get; set; }

        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
