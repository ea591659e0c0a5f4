/*
 * Contract for installing one swappable firmware content item from a source folder, implemented
 * below by SwappableFirmwareContentRepository.
 */
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public interface ISwappableFirmwareContentRepository
    {
        void Install(SwappableFirmwareContent content, string sourcePath);
    }
}
