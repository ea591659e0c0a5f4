using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
	/// <summary>
	/// SubmitUninstallStatusWorkItemResult represents the result of a Orchestrator work item that sends the content removal status to the CMS.
	/// </summary>
	public class SubmitUninstallStatusWorkItemResult : OrchestratorWorkItemResultBase
	{
		/// <summary>
		/// Gets or sets the platform id.
		/// </summary>
		/// <value>
		/// The platform id.
		/// </value>
		public string PlatformId { get; set; }

		/// <summary>
		/// Gets or sets the content ids.
		/// </summary>
		/// <value>
		/// The content ids.
		/// </value>
		public string[] ContentIds { get; set; }

		/// <summary>
		/// Gets or sets the registration file.
		/// </summary>
		/// <value>
		/// The registration file.
		/// </value>
		public RegistrationFile RegistrationFile { get; set; }
	}
}
