/*
 * Holds the merged list of registration files that GetCachedPlatformsRfWorkItem returns with its
 * status.
 */
namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

    public class GetCachedPlatformsRfWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// Dordanor files, with cached files replacing or added to them.
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
