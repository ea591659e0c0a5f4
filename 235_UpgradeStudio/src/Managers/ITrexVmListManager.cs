using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.Managers
{
    /// <summary>
    /// The unit list as the screens show it: one TrexViewModel per platform.
    /// </summary>
    public interface ITrexVmListManager
    {
        event Action RefreshTrexModelList;
        event Action<TrexViewModel> RefreshTrexModel;
        event Action<TrexViewModel> RefreshTvmAfterUpdate;
        event Action<TrexViewModel> SetSelectedTvm;

        TrexVmContentHandler ContentHandler { get; }
        ObservableCollection<TrexViewModel> TrexViewModels { get; set; }

        void OnPlatformListRefreshed(List<IPlatform> platforms);
        Task GetFreshTrexViewList();
        Task GetFreshConnectedTrexViewList();
        Task RefreshTvmListFromLogin();
        TrexViewModel GetTrexViewModel(string modelId);
        void OnAfterPlatformAdded(IPlatform platform, bool refreshEntitlement);
        void RefreshOldTvmPlatforms(List<IPlatform> allOldPlatforms, List<IContent> contents);
        void RefreshNewTvmPlatforms(List<IPlatform> allNewPlatforms, List<IContent> contents);
    }
}
