/*
 * Keeps an observable list of TrexViewModel items in step with the platforms known to the platform
 * manager, whose list, refresh, connection, add, remove and busy events are subscribed in the
 * constructor. Most events lead to InitTvm, which builds a view model, places it in the list under
 * _lock and then asks the support service and the platform manager to refresh that platform. Later
 * refresh events copy the new details into the existing item and clear its busy indicator.
 * Platforms reachable over the network go to the top of the list and are announced through
 * SetSelectedTvm, while others are appended. Much of the work starts through Task.Run, so the list
 * is changed from pool threads as well as from the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;

using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.LanguageResources;

using UpgradeStudio.ViewModel;


namespace UpgradeStudio.Managers
{
    /// <summary>
    /// Owns the list of platform view models and the rules for their order, selection and busy
    /// state.
    /// </summary>
    public class TrexVmListManager : ITrexVmListManager
    {
        #region Fields
        /// <summary>
        /// Static, so every instance of this manager shares one lock. It is also the lock handed to
        /// WPF for the collection, so holding it keeps bindings from reading the list mid-change.
        /// </summary>
        private static object _lock = new object();
        private ObservableCollection<TrexViewModel> _trexViewModels;
        private IPlatformManager _platformManager;
        private IContentManager _contentManager;
        private IOrchestratorService _orchestratorService;
        private TrexVmContentHandler _contentHandler;
        private IPlatformSupportService _scService;
        #endregion Fields

        #region Events

        /// <summary>
        /// RefreshTrexModel is raised once InitTvm has placed a new item and marked it busy.
        /// RefreshTvmAfterUpdate is raised after entitlement or detail updates. SetSelectedTvm is
        /// raised whenever a network-reachable item is placed.
        /// </summary>
        public event Action RefreshTrexModelList;
        public event Action<TrexViewModel> RefreshTrexModel;
        public event Action<TrexViewModel> RefreshTvmAfterUpdate;
        public event Action<TrexViewModel> SetSelectedTvm;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Every argument except the orchestrator is dereferenced or stored for later calls.
        /// Handlers are attached here and never detached in this class, so the platform manager
        /// keeps this instance reachable.
        /// </summary>
        public TrexVmListManager(IPlatformManager platformManager, IPlatformSupportService serviceContractService,
                                 IContentManager contentManager, IOrchestratorService orchestratorService)
        {
            this.TrexViewModels = new ObservableCollection<TrexViewModel>();
            // The collection is changed from pool threads, such as InitTvm started through
            // Task.Run. This lets WPF bindings read it under _lock instead of needing the UI
            // dispatcher. Only TvmBusy and InitTvm's list update take _lock themselves here.
            BindingOperations.EnableCollectionSynchronization(this.TrexViewModels, _lock);
            this._platformManager = platformManager;
            this._scService = serviceContractService;
            this._contentManager = contentManager;
            this._orchestratorService = orchestratorService;
            this._platformManager.PlatformsListRefreshed += OnPlatformListRefreshed;
            this._platformManager.PlatformRefreshed += OnPlatformRefreshed;
            this._platformManager.PlatformServiceContractRefreshed += OnPlatformServiceContractRefreshed;
            this._platformManager.PlatformEntitlementRefreshed += OnPlatformEntitlementRefreshed;
            this._platformManager.ConnectedPlatformsListChanged += OnPlatformConnectionChanged;
            this._platformManager.AfterPlatformsRemoved += OnAfterPlatformsRemoved;
            this._platformManager.AfterPlatformAdded += OnAfterPlatformAdded;
            this._platformManager.PlatformBusy += OnPlatformBusy;
            // The content handler gets the same content manager and orchestrator that this manager
            // holds, so both act on the same services.
            this._contentHandler = new TrexVmContentHandler(this._contentManager, this._orchestratorService);
        }

        #endregion

        ILogger _logger = new FredLog4NetLogger(typeof(TrexVmListManager));

        public TrexVmContentHandler ContentHandler
        {
            get { return _contentHandler; }
        }

        /// <summary>
        /// Synchronization is enabled only for the collection created in the constructor. A
        /// collection assigned later through this setter is not registered with WPF.
        /// </summary>
        public ObservableCollection<TrexViewModel> TrexViewModels
        {
            get;
            set;
        }

        /// <summary>
        /// Ids that have no view model are skipped. The removal runs without taking _lock.
        /// </summary>
        private void OnAfterPlatformsRemoved(List<string> platforms)
        {
            foreach (var p in platforms)
            {
                var item = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == p);
                if (item != null)
                    this.TrexViewModels.Remove(item);
            }
        }

        /// <summary>
        /// Indicate busy on a specific tvm
        /// </summary>
        /// <param name="platform"></param>
        /// <param name="busymessage"></param>
        private void OnPlatformBusy(IPlatform platform, string busymessage)
        {
            TvmBusy(platform.Id, busymessage);
        }

        /// <summary>
        /// The lock covers both the lookup and the busy update, so neither can interleave with the
        /// remove-then-insert done in UpdateTrexListViewModel.
        /// </summary>
        private void TvmBusy(string tvmId, string busymessage)
        {
            lock (_lock)
            {
                var tvm = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == tvmId);
                if (tvm != null)
                    tvm.DisplayBusyState(true, busymessage);
            }
        }
        #region EventHandlers
        /// <summary>
        /// Rebuilds the list from scratch: it is cleared first, and then a view model is
        /// initialized for each reported platform. A null or empty list therefore leaves the view
        /// empty.
        /// </summary>
        public async void OnPlatformListRefreshed(List<IPlatform> platforms)
        {
            try
            {
                ClearTrexViewmodelList();
                List<IPlatform> platformsToBeAdded = new List<IPlatform>();
                if (platforms != null && platforms.Count > 0)
                {
                    // Platforms are split by whether they offer a Network connection type. The two
                    // groups together always cover the whole input.
                    var connectedPlatforms = platforms.Where(c => c.AvailableConnectionTypes.Contains(PlatformConnectionType.Network)).ToList();
                    var notConnectedPlatforms = platforms.Where(c => !c.AvailableConnectionTypes.Contains(PlatformConnectionType.Network)).ToList();
                    if (connectedPlatforms != null)
                        platformsToBeAdded.AddRange(connectedPlatforms.OrderBy(p => p.Name));
                    if (notConnectedPlatforms != null)
                        platformsToBeAdded.AddRange(notConnectedPlatforms.OrderBy(p => p.Name));
                    // needs to do this because the download bandwith and extraction of files are cpu/network intensive. This fixed the slowness of TVM views' expanding animation
                    // and the reftech icon spinning. also improved the observed slowness when single platform remove  
                    if (notConnectedPlatforms != null)
                    {
                        // InitTvm runs synchronously up to its first await, and that part includes
                        // placing the item. The list order therefore follows this loop order. For
                        // example, with A and B not on the network and C and D on it, the list
                        // grows as [A], then [A,B], then [C,A,B], then [D,C,A,B]. D, the last
                        // network platform, is the final one passed to SetSelectedTvm.
                        foreach (var platform in notConnectedPlatforms)
                        {
                            _logger.Info("Init Not Connected-" + platform.Id);
                            InitTvm(platform);
                        }
                    }
                    // same reason, moved the not connected platform to the top of the for loop   
                    if (connectedPlatforms != null)
                    {
                        var platformLock = new object();
                        foreach (var platform in connectedPlatforms)
                        {
                            lock (platformLock)
                            {
                                _logger.Info("Init Connected-" + platform.Id);
                                InitTvm(platform);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // The failure is logged and swallowed. Items already placed before the failure
                // stay in the list.
                _logger.Error("TVMgr " + e.Message + e.StackTrace);
            }

        }

        private void OnPlatformRefreshed(IPlatform platform)
        {
            // The refresh runs on a pool thread and is not awaited. Errors are caught and logged
            // inside RefreshTvmInfo.
            Task.Run(() => RefreshTvmInfo(platform)).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears the busy state that InitTvm or RefreshOldTvmPlatforms set, after copying the
        /// entitled and installed contents into the item's model. A platform with no view model is
        /// ignored.
        /// </summary>
        private void OnPlatformEntitlementRefreshed(IPlatform platform)
        {
            var tvm = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == platform.Id);
            if (tvm != null)
            {
                tvm.Model.EntitledContents = platform.EntitledContents;
                tvm.Model.InstalledContents = platform.InstalledContents;
                tvm.UpdateEntitlementCount(platform);
                tvm.DisplayBusyState(false, string.Empty);
                if (this.RefreshTvmAfterUpdate != null)
                    this.RefreshTvmAfterUpdate(tvm);
            }

        }

        /// <summary>
        /// When the enrollment state is Unknown, the contract text is blanked even though the
        /// contract details are still copied.
        /// </summary>
        private void OnPlatformServiceContractRefreshed(IPlatform platform)
        {
            TrexViewModel tvm = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == platform.Id);
            if (tvm != null)
            {
                tvm.Model.ServiceContractDetails = platform.ServiceContractDetails;
                if (platform.EnrollmentState == PlatformFleetEnrollmentState.Unknown)
                    tvm.SetServiceContractTextBlank(platform.Id);
                else
                    tvm.SetServiceContractText(platform);
            }
        }
        /// <summary>
        /// Only newly connected platforms are acted on, and each one is handled in one of three
        /// ways. A platform with no view model gets a fresh one. An item whose activation state is
        /// Unknown, or whose DisconnectionCount is 0, is rebuilt through InitTvm on a pool thread.
        /// Any other item only has its connection badge updated.
        /// </summary>
        protected void OnPlatformConnectionChanged(IList<IPlatform> newlyConnectedPlatforms, IList<IPlatform> disconnectedPlatforms)
        {
            if (newlyConnectedPlatforms != null)
            {
                foreach (var platform in newlyConnectedPlatforms)
                {

                    // SingleOrDefault throws if two items share an Id. InitTvm runs on pool threads
                    // here, and UpdateTrexListViewModel removes an older entry before adding under
                    // _lock, so two inits for one platform still leave one item.
                    TrexViewModel tvm = this.TrexViewModels.SingleOrDefault(p => p.Model.Id == platform.Id);
                    if (tvm != null)
                    {
                        if (tvm.Model.ActivationState == PlatformActivationState.Unknown)
                        {
                            _logger.Info("Init On Connection Change Activation Unknown-" + platform.Id);
                            Task.Run(() => InitTvm(platform));

                        }
                        else if (tvm.Model.DisconnectionCount == 0)
                        {
                            _logger.Info("Init On Connection Change DisconnectionCount=0 -" + platform.Id);
                            Task.Run(() => InitTvm(platform));
                        }
                        else
                        {
                            tvm.UpdateConnectionBadge(tvm.Model);
                        }
                    }
                    else
                    {
                        _logger.Info("Init On Connection Change-" + platform.Id);
                        Task.Run(() => InitTvm(platform));
                    }
                }
            }
        }
        #endregion EventHandlers

        /// <summary>
        /// Returns without waiting for the refresh. The list changes only when the platform manager
        /// later raises one of the events subscribed in the constructor.
        /// </summary>
        public async Task GetFreshTrexViewList()
        {
            _logger.Info("");
            // it  may find local copy on this machine if there are any, in this case being async will ensure good UI responsive time
            Task.Run(() => this._platformManager.RefreshPlatformsAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Each platform whose ConnectionState is Connected is rebuilt on its own pool task. Other
        /// platforms are left as they are, and the method returns before any rebuild finishes.
        /// </summary>
        public async Task GetFreshConnectedTrexViewList()
        {
            //  Dont change GetPlatforms from inPlantDynamics to show All platforms. To show All platforms, change the SwitchToConncectedPlatformCommand.
            //  Do not confuse Gui code with that of Test code. Gui code refreshes only connected platforms. 
            // only where we want to show all the local available platforms, like initially at login, adding platform etc. we use _platformManager.GetPlatforms(InPlantDynamics)
            foreach (var platform in _platformManager.GetPlatforms())
            {
                if (platform.ConnectionState == PlatformConnectionState.Connected)
                {
                    _logger.Info("Refresh Connected TVM:" + platform.Id);
                    Task.Run(() => InitTvm(platform));
                }
            }
        }

        /// <summary>
        ///     Refreshes the service contract of every connected platform:
        ///     fetches it from the service and then updates the platform and its tvm with that information.
        /// </summary>
        public async Task RefreshTvmListFromLogin()
        {
            // Each connected platform gets one pool task that runs two steps in order: fetch the
            // contract from the support service, then let the platform manager refresh the
            // platform's contract. The second step waits for the first, but the tasks for
            // different platforms run independently and none is awaited here.
            foreach (var platform in _platformManager.GetPlatforms())
            {
                if (platform.ConnectionState == PlatformConnectionState.Connected)
                {
                    Func<Task> initPlt = async () =>
                    {
                        // this will update the platform details of system number and associated data.(Update CAR as well :CAR-Upgrade instance has the name of the service contract) Also it will Refresh the service contract and update tvm with that information
                        await this._scService.GetPlatformServiceContractFromDordanor(platform.Id);
                        await this._platformManager.RefreshPlatformServiceContract(platform);
                    };
                    Task.Run(initPlt);
                }
            }
        }

        /// <summary>
        /// Always builds a new view model, and UpdateTrexListViewModel swaps it in for any existing
        /// item with the same id. The item then stays busy until OnPlatformEntitlementRefreshed or
        /// RefreshTvmInfo clears it. With refreshEntitlement false, neither service call below is
        /// made, so clearing depends on some other refresh.
        /// </summary>
        private async void InitTvm(IPlatform platform, bool refreshEntitlement = true)
        {
            try
            {
                _logger.Info("Init" + platform.Id);
                TrexViewModel tvm = new TrexViewModel(platform, this._platformManager, this._scService, this._contentManager, this);

                tvm.Model.Id = platform.Id;
                tvm.IsVisible = Visibility.Visible;
                // The id is used as the display name when the platform has no name.
                if (platform.Name != null)
                    tvm.Model.Name = platform.Name;
                else
                    tvm.Model.Name = platform.Id;

                lock (_lock)
                {
                    UpdateTrexListViewModel(tvm);
                }

                // The item is looked up again rather than taken from tvm. A concurrent InitTvm for
                // the same id may already have replaced it.
                var item = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == platform.Id);
                item.DisplayBusyState(true, MainResources.TrexListPopulatingTrexInfo);
                if (this.RefreshTrexModel != null)
                    this.RefreshTrexModel(item);

                if (refreshEntitlement)
                {
                    _logger.Info("TVM Refresh Entitlement " + platform.Id);
                    // The contract fetch finishes before the platform refresh starts. The refresh
                    // in turn feeds the PlatformRefreshed and entitlement handlers above.
                    await this._scService.GetPlatformServiceContractFromDordanor(platform.Id);
                    await this._platformManager.RefreshPlatformByIdAsync(platform.Id);

                }
            }
            catch (Exception e)
            {
                // Exceptions are logged here and do not reach the caller, who cannot await an
                // async void method.
                _logger.Exception(e);
            }

        }

        /// <summary>
        /// Updates the existing item in place rather than building a new one, then clears its busy
        /// state and notifies listeners. Because of ConfigureAwait(false), the lines after the
        /// await may run on a pool thread.
        /// </summary>
        private async Task RefreshTvmInfo(IPlatform platform)
        {
            try
            {
                _logger.Info("TVMgr refresh tvm info-" + platform.Id);
                var item = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == platform.Id);
                await item.UpdateTrexViewModelDetails(platform).ConfigureAwait(false);
                item.DisplayBusyState(false, string.Empty);
                if (this.RefreshTvmAfterUpdate != null)
                    this.RefreshTvmAfterUpdate(item);
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }
        }

        /// <summary>
        /// Returns null when no item has the id.
        /// </summary>
        public TrexViewModel GetTrexViewModel(string modelId)
        {
            return TrexViewModels.SingleOrDefault(tvm1 => tvm1.Model.Id == modelId);
        }

        /// <summary>
        /// Callers in this class call this while holding _lock. Removing any item with the same id
        /// first means a repeated init replaces the entry instead of duplicating it.
        /// </summary>
        private void UpdateTrexListViewModel(TrexViewModel tvm)
        {
            try
            {
                if (tvm != null)
                {
                    // Removing duplicate entry for this platform
                    TrexViewModel removeItem = TrexViewModels.SingleOrDefault(vm => vm.Model.Id == tvm.Model.Id);
                    if (removeItem != null)
                        TrexViewModels.Remove(removeItem);

                    // if list is having multiple platform then this platform is getting added with 
                    //connected platform at the top, we need to set this as selected model
                    if (TrexViewModels.Count == 0)
                    {
                        TrexViewModels.Add(tvm);
                        if (tvm.Model.AvailableConnectionTypes.Contains(PlatformConnectionType.Network))
                        {
                            if (this.SetSelectedTvm != null)
                                this.SetSelectedTvm(tvm);
                        }
                    }
                    else
                    {
                        if (tvm.Model.AvailableConnectionTypes.Contains(PlatformConnectionType.Network))
                        {
                            TrexViewModels.Insert(0, tvm);
                            if (this.SetSelectedTvm != null)
                                this.SetSelectedTvm(tvm);
                        }
                        else
                        {
                            TrexViewModels.Add(tvm);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception is logged and swallowed. If it is thrown between the remove and the
                // add, the platform is left with no item.
                _logger.Exception(e);
            }
        }

        /// <summary>
        /// Clears the list without taking _lock.
        /// </summary>
        private void ClearTrexViewmodelList()
        {
            TrexViewModels.Clear();
        }

        #region after Events

        /// <summary>
        /// Perform any necessary tasks after a platform gets added, like initializing tvm and refreshing its info
        /// </summary>
        /// <param name="platform"></param>
        public void OnAfterPlatformAdded(IPlatform platform, bool refreshEntitlement)
        {
            // InitTvm places the item synchronously before its first await, so by the time
            // RefreshTvmInfo looks the item up, it exists. InitTvm's service calls may still be
            // pending while RefreshTvmInfo runs, because neither call is awaited.
            Task.Run(async () =>
            {
                _logger.Info("Init after PlatformAdded-" + platform.Id);
                InitTvm(platform, refreshEntitlement);
                this.RefreshTvmInfo(platform);
            });
        }

        #endregion after Events


        /// <summary>
        /// Platforms are handled one after another, because each refresh is awaited inside the
        /// loop. Platforms with no view model are skipped.
        /// </summary>
        public async void RefreshOldTvmPlatforms(List<IPlatform> allOldPlatforms, List<IContent> contents)
        {
            foreach (var oldPlatform in allOldPlatforms)
            {
                List<IContent> emptyContents = new List<IContent>();
                TrexViewModel alreadyThere = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == oldPlatform.Id);

                try
                {
                    if (alreadyThere != null)
                    {
                        // The LoadingContents busy message stays visible only for the duration of
                        // the awaited entitlement refresh.
                        alreadyThere.DisplayBusyState(true, MainResources.LoadingContents);
                        await _platformManager.RefreshPlatformEntitlementAsync(oldPlatform);
                        alreadyThere.DisplayBusyState(false, string.Empty);
                    }
                }
                catch (Exception e)
                {
                    _logger.Exception(e);
                    // On failure the platform's entitled contents are replaced with a new empty
                    // list, so the logged count is always 0.
                    oldPlatform.EntitledContents = emptyContents;
                    _logger.Info(string.Format("Error PM refresh entitlement:{0}-{1}", oldPlatform.Id, emptyContents.Count));
                }
            }
        }
        /// <summary>
        /// Acts only on platforms that have no view model yet. Each one is added to the platform
        /// manager and then has its entitlement refreshed against the given contents, all on a pool
        /// task that this method does not wait for.
        /// </summary>
        public void RefreshNewTvmPlatforms(List<IPlatform> allNewPlatforms, List<IContent> contents)
        {
            foreach (var newPlatform in allNewPlatforms)
            {
                List<IContent> emptyContents = new List<IContent>();
                TrexViewModel alreadyThere = this.TrexViewModels.SingleOrDefault(t => t.Model.Id == newPlatform.Id);
                try
                {
                    if (alreadyThere == null)
                        Task.Run(() =>
                        {
                            // Adding through the platform manager, rather than directly to the
                            // list, lets the view model be created by this class's own
                            // AfterPlatformAdded handling.
                            _platformManager.AddPlatform(newPlatform, false);
                            _platformManager.RefreshPlatformEntitlementAsync(newPlatform, contents);
                        });
                }
                catch (Exception e)
                {
                    _logger.Exception(e);
                    // Same fallback as in RefreshOldTvmPlatforms: the entitled contents become an
                    // empty list and a count of 0 is logged.
                    newPlatform.EntitledContents = emptyContents;
                    _logger.Info(string.Format("Error PM refresh entitlement:{0}-{1}", newPlatform.Id, emptyContents.Count));
                }
            }
        }
    }

}
