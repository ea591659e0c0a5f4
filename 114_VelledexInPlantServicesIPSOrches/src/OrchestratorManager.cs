/*
 * Runs one orchestration request per call by building a new Orchestrator from the specifier, the
 * shared logger and container, then awaiting its processing. Subscribers hear of each request
 * before processing, with its id and the orchestrator's workflow list, and afterwards with the id
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorManager
{
    public class OrchestratorManager : IOrchestratorManager
    {
        private readonly ILogger _logger;

        private readonly IUnityContainer _container;

        public event Action<Guid, List<string>> OnExecuteRequestStarted;

        public event Action<Guid> OnExecuteRequestCompleted;

        /// <summary>
        /// Supplies a new, empty UnityContainer.
        /// </summary>
        public OrchestratorManager(ILogger logger)
            : this(logger, new UnityContainer())
        {
        }

        /// <summary>
        /// Only the logger is null-checked; the container is stored as given and passed to every
        /// orchestrator created here.
        /// </summary>
        public OrchestratorManager(ILogger logger, IUnityContainer container)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this._logger = logger;
            this._container = container;
        }

        public async Task<OrchestratorResultBase> ExecuteAsync(OrchestratorSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            IOrchestrator thisOrchestrator = new global::Velledex.InPlant.Services.IPS.Orchestrator.Orchestrator(specifier, this._logger, this._container);
            if (this.OnExecuteRequestStarted != null)
            {
                // Raised before processing begins, so listeners get the workflow first.
                this.OnExecuteRequestStarted(specifier.ServiceRequestId, thisOrchestrator.Workflow);
            }

            OrchestratorResultBase result = await thisOrchestrator.ProcessAsync(userContext, cancellationToken, progress);
            // Reached only when ProcessAsync returns normally; if it throws, no completion event
            // is raised.
            if (this.OnExecuteRequestCompleted != null)
            {
                this.OnExecuteRequestCompleted(specifier.ServiceRequestId);
            }

            return result;
        }
    }
}
