using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;

namespace Velledex.InPlant.Services.IPS.Orchestrator.Interfaces
{
    /// <summary>
    /// <para>
    /// Orchestrator interface defines the support for processing a set of operations (workflow).
    /// </para>
    /// </summary>
    public interface IOrchestrator
    {
        /// <summary>
        /// Gets or sets a value of a list of strings to represent the set of workflow step names for those supporting pause/resume capability.
        /// </summary>
        List<string> Workflow { get; set; }

        /// <summary>
        /// Gets or sets a value for a pause/resume state machine.
        /// </summary>
        OrchestratorState State { get; set; }

        /// <summary>
        /// Gets or sets a value representing a result container where each entry represents a workflow step
        /// name to outcome mapping for a successful operation.
        /// </summary>
        IDictionary<string, object> Results { get; set; }

        /// <summary>
        /// <para>
        ///    Processes the given workflow.
        /// </para>
        /// </summary>
        /// <param name="userContext">
        /// A client specific context information.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token so the operation can be aborted if asked.
        /// </param>
        /// <param name="progress">
        /// Progress, optional, null can be passed, so it can check how far it has processed.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/> object which can be awaited.
        /// </returns>
        Task<OrchestratorResultBase> ProcessAsync(object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress);
    }
}
