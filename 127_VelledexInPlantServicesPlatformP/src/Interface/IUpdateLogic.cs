/*
 * Four parameterless update steps with no results, so any data passed between them is held by the
 * implementation.
 */
using System.Linq.Expressions;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface
{
	public interface IUpdateLogic
	{
		void RemovePreviousVersion();
		void Extract();
		void InstallNewVersion();
		void RegisterNewVersion();
	}
}
