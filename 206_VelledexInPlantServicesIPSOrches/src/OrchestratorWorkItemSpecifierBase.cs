namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces
{
	/// <summary>
	/// Base type for a work item specifier.
	/// </summary>
	public abstract class OrchestratorWorkItemSpecifierBase
	{
	}
}
