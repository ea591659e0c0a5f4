using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// An interface for a repository for recording the installed content.
    /// </summary>
    public interface IContentRegistry
    {
        /// <summary>
        /// Adds the content to the registry.
        /// </summary>
        /// <param name="content">The content.</param>
        void AddContent(Content content);

        /// <summary>
        /// Gets the contents found in the registry.
        /// </summary>
        IEnumerable<Content> GetContents();

        /// <summary>
        /// Gets the devices found in the registry.
        /// </summary>
        IEnumerable<DeviceInfoMetaData> GetDevices();

        /// <summary>
        /// Gets the content info from the registry
        /// with a corresponding content id.
        /// </summary>
        /// <param name="contentId">Content Id.</param>
        ContentInfo GetContentInfo(string contentId);

        /// <summary>
        /// Does the content exist in the registry?
        /// </summary>
        /// <param name="contentId">The content unique identifier.</param>
        bool Exists(string contentId);

        /// <summary>
        /// Removes the content from the registry.
        /// </summary>
        /// <param name="content">The content.</param>
        void RemoveContent(Content content);
    }
}
