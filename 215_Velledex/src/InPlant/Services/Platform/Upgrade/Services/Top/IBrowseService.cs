/*
 * Contract for browsing registry contents, device metadata and per-ID content info; BrowseService
 * implements it.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	using Velledex.InPlant.Services.Platform.Upgrade.Common;

	public interface IBrowseService
	{
		Content[] GetContents(IBrowseServiceFilterCriteria filterCriteria);

		DeviceInfoMetaData[] GetDeviceInfos();

		ContentInfo GetContentInfo(string contentId);
	}
}
