using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces
{
    /// <summary>
    /// Runs orchestrator operations and tells when each request starts (with its workflow) and
    /// completes, by the request's ServiceRequestId.
    /// </summary>
    public interface IOrchestratorManager
    {
        event Action<Guid, List<string>> OnExecuteRequestStarted;

        event Action<Guid> OnExecuteRequestCompleted;

        /// <summary>
        /// Runs the operation the specifier's type names and returns its result.
        /// </summary>
        Task<OrchestratorResultBase> ExecuteAsync(OrchestratorSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress);
    }
}
