using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// An interface for a service for providing read and write access to a registry of deployed content.
    /// </summary>
    public interface IRegistryService
    {
        /// <summary>
        /// Enumerates the content which has been deployed.
        /// </summary>
        /// <returns>Deployed content collection.</returns>
        IEnumerable<Content> Enumerate();

        /// <summary>
        /// Enumerates the devices which were found in the registry.
        /// </summary>
        /// <returns><see cref="IEnumerable{DeviceInfoMetaData}"/>Device information collection.</returns>
        IEnumerable<DeviceInfoMetaData> EnumerateDevices();

        /// <summary>
        /// Gets the content info for specified content.
        /// </summary>
        ContentInfo GetInfo(string contentId);
        
        /// <summary>
        /// Registers the installed content.
        /// </summary>
        /// <param name="content">The content.</param>
        void Register(Content content);

        /// <summary>
        /// Unregisteres the removed content.
        /// </summary>
        /// <param name="content">The content.</param>
        void Unregister(Content content);
    }
}
