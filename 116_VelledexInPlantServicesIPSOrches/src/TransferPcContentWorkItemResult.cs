/*
 * Holds the contents that TransferPcContentWorkItem returns, together with its status.
 */
namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

    public class TransferPcContentWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// Moved contents point to the repository; any others keep their source paths.
        /// </summary>
        public Content[] Contents { get; set; }
    }
}
