using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// An interface for a service to query the set of installed content.
    /// </summary>
    public interface IBrowseService
    {
        /// <summary>
        /// Gets the contents according to specified filter criteria.
        /// </summary>
        /// <param name="filterCriteria">The filter criteria.</param>
        /// <returns>Contents which have satisfied the filter criteria.</returns>
        Content[] GetContents(IBrowseServiceFilterCriteria filterCriteria);       

        /// <summary>
        /// Gets the device info list.
        /// </summary>
        /// <returns>Device information.</returns>
        DeviceInfoMetaData[] GetDeviceInfos();

        /// <summary>
        /// Gets the content info with a given content id.
        /// </summary>
        /// <param name="contentId">Content Id.</param>
        /// <returns>ContentInfo.</returns>
        ContentInfo GetContentInfo(string contentId);
    }
}
