/*
 * Update progress report: a percentage plus a state; ordinals follow declaration order, so Initial
 * is zero and the default.
 */
using System.Linq.Expressions;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService
{
	public enum UpdateProgressState
	{
		Initial,
		Running,
		Paused,
		Cancelled,
		Completed,
		Extracting,
		Registering
	}

	public class UpdateProgressResult
	{
		public double PercentCompletedValue { get; set; }

		public UpdateProgressState State { get; set; }
	}
}
