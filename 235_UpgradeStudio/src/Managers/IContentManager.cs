using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace UpgradeStudio.Managers
{
    /// <summary>
    /// The contents held in the local repository for each platform.
    /// </summary>
    public interface IContentManager
    {
        List<IContent> GetContents();
        List<IContent> GetContents(string targetPaltform);
        void AddContents(List<IContent> contents);
        void RemoveContents(List<IContent> contents);
        Task RefreshPlatformContentsAsync();
        List<IContent> ComparePlatformEntitlementAsync(string targetPlatformId, List<IContent> baseContents, List<IContent> contentsToCompare);
    }
}
