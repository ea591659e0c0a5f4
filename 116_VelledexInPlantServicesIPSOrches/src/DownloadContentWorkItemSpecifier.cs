/*
 * Input for a content download: the platform and content used to build the registration request,
 * plus where content should go.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	public class DownloadContentWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
	{
		public string PlatformId { get; set; }

		public Content Content { get; set; }

		public string ContentTargetLocation { get; set; }
	}
}
