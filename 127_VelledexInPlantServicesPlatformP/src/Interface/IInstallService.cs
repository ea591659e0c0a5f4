/*
 * Contract for a disposable install service that runs an install from a specifier with
 * cancellation and progress reporting, and can cancel an install in progress.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface
{
	public interface IInstallService : IDisposable
	{
		Task<InstallServiceResult> InstallAsync ( InstallServiceSpecifier installServiceSpecifier, CancellationToken cancellationToken, IProgress<InstallProgressResult> progress );
		Task CancelInstallAsync ( CancellationToken cancellationToken );
	}
}
