/*
 * Carries the content files that TransferPcContentWorkItem is to move.
 */
namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

    public class TransferPcContentWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string PlatformId { get; set; }

        /// <summary>
        /// Each Location is read as the source file path and is overwritten once that file has been
        /// moved.
        /// </summary>
        public Content[] Contents { get; set; }
    }
}
