/*
 * Result of a content transfer; it adds no members to the base result.
 */
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	public class TransferContentWorkItemResult : OrchestratorWorkItemResultBase
	{
	}
}
