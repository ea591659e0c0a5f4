/*
 * Extends OrchestratorResultBase with one Contents array that stays null until set; it matches the
 * single-platform result's shape.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckPlatformsUpdateOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
    }
}
