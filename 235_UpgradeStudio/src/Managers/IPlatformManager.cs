using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace UpgradeStudio.Managers
{
    /// <summary>
    /// The technician's unit list: cached and connected platforms with their contents and service
    /// contracts.
    /// </summary>
    public interface IPlatformManager
    {
        event Action<IList<IPlatform>, IList<IPlatform>> ConnectedPlatformsListChanged;
        event Action<List<IPlatform>> PlatformsListRefreshed;
        event Action<IPlatform> PlatformRefreshed;
        event Action<IPlatform> PlatformServiceContractRefreshed;
        event Action<IPlatform> PlatformEntitlementRefreshed;
        event Action<IPlatform, string> PlatformBusy;
        event Action<List<string>> AfterPlatformsRemoved;
        event Action<IPlatform, bool> AfterPlatformAdded;

        List<IPlatform> GetPlatforms();
        IPlatform GetPlatformById(string id);
        Task RefreshPlatformsAsync();
        Task RefreshPlatformByIdAsync(string platformId);
        Task RefreshPlatformServiceContract(IPlatform platform);
        bool IsLoadedCorrectly(IPlatform platform);
        Task<List<IPlatform>> GetCachedPlatforms();
        Task RefreshPlatformEntitlementAsync(IPlatform platform);
        Task<List<IContent>> RefreshPlatformEntitlementAsync(IPlatform platform, List<IContent> contentSet);
        Task RemovePlatforms(List<string> platformIds);
        Task AddPlatform(IPlatform newPlatformDetails, bool refreshEntitlement = false);
    }
}
