using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Content registry service.
    /// </summary>
    public interface IRegistryService
    {
        /// <summary>
        /// Enumerates the contents.
        /// </summary>
        /// <returns>
        /// The list of the contents.
        /// </returns>
        IEnumerable<Content> Enumerate();

        /// <summary>
        /// Enumerates the devices.
        /// </summary>
        /// <returns>
        /// The list of the supported devices.
        /// </returns>
        IEnumerable<DeviceInfoMetaData> EnumerateDevices();

        /// <summary>
        /// gets some information about a content.
        /// </summary>
        /// <param name="contentId">
        /// The content identifier.
        /// </param>
        /// <returns>
        /// The  information about the content.
        /// </returns>
        ContentInfo GetInfo(string contentId);

        /// <summary>
        /// Registers a content.
        /// </summary>
        /// <param name="content">
        /// The content to be registered.
        /// </param>
        void Register(Content content);

        /// <summary>
        /// Unregisters a content.
        /// </summary>
        /// <param name="content">
        /// The content to be unregistered.
        /// </param>
        void Unregister(Content content);
    }
}
