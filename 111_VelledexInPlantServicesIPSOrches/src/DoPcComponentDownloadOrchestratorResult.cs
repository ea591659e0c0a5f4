/*
 * Extends OrchestratorResultBase with a Contents array, null until set; callers must tell null
 * apart from an empty array.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class DoPcComponentDownloadOrchestratorResult : OrchestratorResultBase
    {
        public Content[] Contents { get; set; }
    }
}
