namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces
{
	/// <summary>
	/// Base type for a work item result.
	/// </summary>
	public abstract class OrchestratorWorkItemResultBase
	{
		/// <summary>
		/// Set by the work item to report the outcome back to the Orchestrator.
		/// </summary>
		public Velledex.InPlant.Common.Status.Status Status { get; set; }
	}
}
