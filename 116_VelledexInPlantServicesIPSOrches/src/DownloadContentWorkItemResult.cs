/*
 * Result of a content download: the mapped content items, next to the status kept by the base
 * result.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	public class DownloadContentWorkItemResult : OrchestratorWorkItemResultBase
	{
		public Content [] Contents { get; set; }
	}
}
