/*
 * Contract for the install steps: running an installer from a path, and registering an installed
 * application with its metadata; both report progress and return an install result.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface
{
	public interface IInstallLogic
	{
		Task<InstallServiceResult> InstallAsync(string installerPath, IProgress<InstallProgressResult> progress);

		Task<InstallServiceResult> RegisterAsync ( string platformId, string applicationName, Version version, string manufacturer, DateTime installedDate, string contentType, string contentId, Data[] contentDetails, IProgress<InstallProgressResult> progress);
	}
}
