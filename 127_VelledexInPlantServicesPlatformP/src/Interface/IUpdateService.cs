/*
 * Contract for a disposable update service: UpdateAsync applies content from a specifier with
 * cancellation and progress, and CancelUpdateAsync cancels an update in progress.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface
{
	public interface IUpdateService : IDisposable
	{
		Task<UpdateServiceResult> UpdateAsync ( UpdateServiceSpecifier updateServiceSpecifier, CancellationToken cancellationToken, IProgress<UpdateProgressResult> progress );
		Task CancelUpdateAsync ( CancellationToken cancellationToken );
	}
}
