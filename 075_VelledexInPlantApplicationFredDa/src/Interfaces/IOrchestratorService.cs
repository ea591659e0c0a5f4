using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces
{
    /// <summary>
    /// Runs a use case (ServiceRequestSpecifier.UseCaseWorkItem) through the IPS orchestrator and
    /// maps its result back into platforms and contents.
    /// </summary>
    public interface IOrchestratorService
    {
        event EventHandler ProgressChanged;
        event Action<Guid> OnExecuteRequestStarted;
        event Action<Guid, ServiceRequestState> OnExecuteRequestCompleted;

        Task<ServiceRequestResult> ExecuteOrchestratorAsync(ServiceRequestSpecifier requestSpecifier, CancellationToken cancellationToken, IProgress<ServiceRequestProgressResult> progress);
    }
}
