/*
 * Input for a content transfer: the platform used as transfer target and the contents to copy in
 * order.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	public class TransferContentWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
	{
		public string PlatformId { get; set; }

		public Content [] Contents { get; set; }
	}
}
