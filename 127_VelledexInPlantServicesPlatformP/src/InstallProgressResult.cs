/*
 * Install progress report: a percentage paired with a stage or outcome state.
 */
using System.Linq.Expressions;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService
{
	public enum InstallProgressState
	{
		/// <summary>
		/// Listed first, so it is value zero and the default State of a new result.
		/// </summary>
		Initial,
		Installing,
		Paused,
		Cancelled,
		Completed,
		Extracting,
		Registering,
		Staging,
		Started,
		InProgress,
	}

	public class InstallProgressResult
	{
		public double PercentCompletedValue { get; set; }

		public InstallProgressState State { get; set; }
	}
}
