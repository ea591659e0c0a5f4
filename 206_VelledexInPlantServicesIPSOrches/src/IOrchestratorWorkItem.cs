using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces
{
	/// <summary>
	/// The interface implemented by all work item implementations.
	/// </summary>
	public interface IOrchestratorWorkItem
	{
		/// <summary>
		/// The unique identifier for the service request.
		/// </summary>
		Guid ServiceRequestId { get; set; }

		/// <summary>
		/// The state of the work item.
		/// </summary>
		OrchestratorWorkItemState State { get; set; }

		/// <summary>
		/// Called to process the work item, including running the workflow (if applicable).
		/// </summary>
		/// <param name="specifier">The work item specifier type which represents the work to be done. This parameter may be null at runtime, in which case
		/// the default specifier is to be used.</param>
		/// <param name="userContext">The context of the user who requested this work to be done.</param>
		/// <param name="cancellationToken">The token used to detect a request to cancel the work item.</param>
		/// <param name="progress">The progress object to post progress information to.</param>
		/// <returns>A task object used to manage the asynchronous work item.</returns>
		/// <remarks>
		/// User code must handle any and all exceptions; none are permitted to pass into the Orchestrator.
		/// </remarks>
		Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier,
			object userContext,
			CancellationToken cancellationToken,
			IProgress<OrchestratorProgressInfo> progress);
	}
}
