/*
 * Carries the caller's input for GetCachedPlatformsRfWorkItem.
 */
namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    using System.Collections.Generic;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

    public class GetCachedPlatformsRfWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public List<string> PlatformIds { get; set; }
        /// <summary>
        /// The caller's cached files to merge; null means only the Dordanor files are returned.
        /// </summary>
        public List<RegistrationFile> RegistrationFiles { get; set; }
    }
}
