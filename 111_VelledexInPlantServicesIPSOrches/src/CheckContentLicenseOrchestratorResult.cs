/*
 * Extends OrchestratorResultBase with a Contents array that is null until assigned; an empty array
 * and null remain distinct states.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckContentLicenseOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
    }
}
