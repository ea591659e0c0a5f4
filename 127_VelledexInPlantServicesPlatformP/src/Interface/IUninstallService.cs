/*
 * Contract for a disposable uninstall service that removes content described by a specifier, with
 * cancellation and progress reporting.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface
{
	public interface IUninstallService : IDisposable
	{
		Task<UninstallServiceResult> UninstallAsync ( UninstallServiceSpecifier specifier, CancellationToken cancellationToken, IProgress<UninstallProgressResult> progress );
	}
}
