/*
 * Contract for the uninstall steps on a platform: Uninstall and Register each take the platform
 * identifier, the application names and a progress sink, and return an uninstall result.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface
{
	public interface IUninstallLogic
	{
		Task<UninstallServiceResult> Uninstall ( string platformId, IEnumerable<string> applicationNames, IProgress<UninstallProgressResult> progress );
		Task<UninstallServiceResult> Register ( string platformId, IEnumerable<string> applicationNames, IProgress<UninstallProgressResult> progress );
	}
}
