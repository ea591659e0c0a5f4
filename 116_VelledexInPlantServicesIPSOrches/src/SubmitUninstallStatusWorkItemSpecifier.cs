using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	/// <summary>
	/// SubmitUninstallStatusWorkItemSpecifier represents the specifier to a Orchestrator work item that sends the content removal status to the CMS.
	/// </summary>
	public class SubmitUninstallStatusWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
	{
		/// <summary>
		/// Gets or sets the platform id.
		/// </summary>
		/// <value>
		/// The platform Id.
		/// </value>
		public string PlatformId { get; set; }

		/// <summary>
		/// Gets or sets the contents.
		/// </summary>
		/// <value>
		/// The contents.
		/// </value>
		public Content[] Contents { get; set; }
	}
}
