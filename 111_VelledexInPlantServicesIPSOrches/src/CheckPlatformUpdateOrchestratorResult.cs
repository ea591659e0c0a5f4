/*
 * Extends OrchestratorResultBase with a Contents array that is null until assigned; the class has
 * no behaviour beyond storage.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckPlatformUpdateOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
    }
}
