/*
 * Input for the platform registration submission: either an array of registration files or a
 * single file, plus optional content entries.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class SubmitPlatformRegistrationFileWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public Content[] Contents { get; set;}

        public RegistrationFile RegistrationFile { get; set; }

        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
