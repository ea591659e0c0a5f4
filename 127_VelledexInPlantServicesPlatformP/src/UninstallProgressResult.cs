/*
 * Uninstall progress report: a percentage plus a state; Initial, being first and zero, is the
 * default state.
 */
using System.Linq.Expressions;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService
{
	public enum UninstallProgressState
	{
		Initial,
		Running,
		Paused,
		Cancelled,
		Completed
	}

	public class UninstallProgressResult
	{
		public double PercentCompletedValue { get; set; }

		public UninstallProgressState State { get; set; }
	}
}
