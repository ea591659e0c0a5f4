/*
 * Input for the activation-key work item; its RegistrationFile becomes the install base in the
 * activation request.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GeneratePlatformActivationKeyWorkItemSpecifier: OrchestratorWorkItemSpecifierBase
    {
        public RegistrationFile RegistrationFile { get; set; }
    }
}
