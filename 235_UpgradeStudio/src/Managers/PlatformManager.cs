/*
 * Maintains an in-memory list of units (IPlatform) and raises events when that list or a single
 * unit changes. PopulatePlatformListAsync rebuilds the list by merging cached units fetched
 * through the orchestrator with units the connection service reports as reachable over a Live
 * connection. RefreshPlatformByIdAsync and AddPlatform replace one unit and check that its
 * installed contents loaded; the refresh then loads its service contract and local entitlement
 * content. The connection service's list-changed event drives a handler that marks vanished units
 * as not connected and adds or reconnects the rest. Readers receive new DragonProduct objects
 * built by ClonePlatform, never the stored list itself.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Common.Configurations;
using ISettings = Velledex.InPlant.Common.Configurations.ISettings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UpgradeStudio.Model;

namespace UpgradeStudio.Managers
{
    public class PlatformManager : IPlatformManager, IPlatformCollectionChangedNotifier
    {
        #region _variables

        /// <summary>
        /// Read only in GetLivePlatformById, for the "InstallBaseRequestTimeout" key.
        /// </summary>
        private readonly ISettings _appSettings = new AppConfigSettings(Configuration.Application);
        private ManualResetEvent _initializeResetEvt = new ManualResetEvent(false);

        private readonly IPlatformConnectionService _connectionService;
        private readonly IPlatformEnrollmentService _enrollmentService;
        private readonly IOrchestratorService _orchestratorService;
        /// <summary>
        /// Not null-checked in the constructor, so a null service surfaces as an exception inside
        /// RefreshPlatformServiceContract, which logs it.
        /// </summary>
        private IPlatformSupportService _scService;
        private Task _scServiceTask;

        /// <summary>
        /// Guards Platforms in the clone-based getters, in the clearing and final rebuild of
        /// PopulatePlatformListAsync, in the refresh's replacement of a unit and in the connection
        /// handler. Add and remove change Platforms without taking this lock.
        /// </summary>
        private readonly object _platformsLock = new object();
        private readonly object _locResult = new object();

        private List<IPlatform> _newlyConnectedPlatforms;

        /// <summary>
        /// Null until the first refresh, add or connection event. Every writer checks for null
        /// before using it, and GetPlatforms then returns an empty list.
        /// </summary>
        private List<IPlatform> Platforms { get; set; }
        private IContentManager _contentManager;

        private ILogger _logger = new FredLog4NetLogger(typeof(PlatformManager));
        #endregion

        #region Events

        /// <summary>
        /// Arguments are clones: first the units newly connected or reconnecting after a failed
        /// load, then the units no longer in the connected list.
        /// </summary>
        public event Action<IList<IPlatform>, IList<IPlatform>> ConnectedPlatformsListChanged;
        /// <summary>
        /// Raised with the stored Platforms list itself, not a copy, so handlers see later changes
        /// to it.
        /// </summary>
        public event Action<List<IPlatform>> PlatformsListRefreshed;
        /// <summary>
        /// Raised from a finally block, so it fires on success, on early return and after a logged
        /// exception; the argument is null when the id was not found.
        /// </summary>
        public event Action<IPlatform> PlatformRefreshed;
        public event Action<IPlatform> PlatformServiceContractRefreshed;
        public event Action<IPlatform> PlatformEntitlementRefreshed;
        public event Action<IPlatform, string> PlatformBusy;
        /// <summary>
        /// Raised with the ids exactly as passed in, including ids that matched nothing.
        /// </summary>
        public event Action<List<string>> AfterPlatformsRemoved;
        /// <summary>
        /// Raised by AddPlatform, always with false, and only after the unit passes
        /// IsLoadedCorrectly.
        /// </summary>
        public event Action<IPlatform, bool> AfterPlatformAdded;
        #endregion

        #region Constructors

        /// <summary>
        /// Only the connection, enrollment and orchestrator services are required; the support
        /// service and content manager may be null until a method that uses them runs.
        /// </summary>
        public PlatformManager(IPlatformConnectionService connectionService, IPlatformEnrollmentService enrollmentService, IOrchestratorService orchestratorService, IPlatformSupportService supportContractService, IContentManager contentManager)
        {
            if (connectionService == null)
            {
                throw new ArgumentNullException("connectionService");
            }

            if (enrollmentService == null)
            {
                throw new ArgumentNullException("enrollmentService");
            }

            if (orchestratorService == null)
            {
                throw new ArgumentNullException("orchestratorService");
            }

            _connectionService = connectionService;
            _enrollmentService = enrollmentService;
            _orchestratorService = orchestratorService;
            _scService = supportContractService;
            _contentManager = contentManager;

            // Subscribed at construction, so the handler can run before any refresh; it creates
            // Platforms when it is still null.
            _connectionService.ConnectedPlatformsListChanged += ConnectionService_ConnectedPlatformsListChanged;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Null or empty Platforms gives an empty list; otherwise each unit is cloned under the
        /// lock.
        /// </summary>
        public List<IPlatform> GetPlatforms()
        {
            List<IPlatform> result = new List<IPlatform>();

            lock (_platformsLock)
            {
                result = ClonePlatforms(Platforms);
            }

            return result;
        }

        public IPlatform GetPlatformById(string id)
        {
            IPlatform result = null;

            lock (_platformsLock)
            {
                // Ids match ignoring case and surrounding whitespace, so "ab1" finds " AB1 ".
                // SingleOrDefault throws if two stored ids match this way; no match gives null,
                // which ClonePlatform passes straight through.
                result = ClonePlatform(Platforms.SingleOrDefault(platform => string.Compare(platform.Id.Trim(), id.Trim(), true) == 0));
            }

            return result;
        }

        /// <summary>
        /// The rebuild is started and not awaited. It runs synchronously up to its first pending
        /// await, which includes the blocking GetConnectedPlatforms call, and callers learn of
        /// completion through PlatformsListRefreshed rather than through this task.
        /// </summary>
        public async Task RefreshPlatformsAsync()
        {
            _logger.Info("PM Refresh Platforms");

            PopulatePlatformListAsync().ConfigureAwait(false);
        
        }

        /// <summary>
        /// Replaces one stored unit with fresh data, then loads its contract and entitlement. A
        /// connected unit is fetched live from the orchestrator; a disconnected one reuses the
        /// clone from GetPlatformById; an unknown id leaves platform null, skips all work and
        /// raises PlatformRefreshed(null).
        /// </summary>
        public async Task RefreshPlatformByIdAsync(string platformId)
        {
            _logger.Info("PM Refresh: " + platformId);

            IPlatform platform = null;

            try
            {
                // check at the connected platform if id exist.
                bool isConnected = false;
                IPlatform connectedplatform = GetPlatformById(platformId);

                if (connectedplatform != null && connectedplatform.ConnectionState == PlatformConnectionState.Connected)
                {
                    _logger.Info("PM Get Connected Platform Info: " + platformId);
                    isConnected = true;
                    // SingleOrDefault over the enum list yields Live when present and the enum's
                    // default value otherwise, which is then passed as the connection type of the
                    // request.
                    platform = await GetLivePlatformById(platformId, connectedplatform.AvailableConnectionTypes.SingleOrDefault(c => c == PlatformConnectionType.Live)).ConfigureAwait(false);
                    // The live result's own connection types are overwritten with those of the
                    // stored unit.
                    platform.AvailableConnectionTypes = connectedplatform.AvailableConnectionTypes;
                }
                else if (connectedplatform != null)
                {
                    _logger.Info("PM Get Disconnected Platform Info: " + platformId);
                    // This is a clone, so the object later placed in Platforms is new rather than
                    // the one previously stored.
                    platform = connectedplatform;
                }

                if (platform != null)
                {
                    // Determine if the platform is connected.
                    platform.ConnectionState = isConnected ? PlatformConnectionState.Connected : PlatformConnectionState.None;

                    if (Platforms == null)
                    {
                        Platforms = new List<IPlatform>() { platform };
                    }
                    else
                    {
                        // AssignConnection blocks on the connection service and runs outside the
                        // lock.
                        AssignConnection(platform);
                        lock (_platformsLock)
                        {
                            // Exact, case-sensitive id match here, unlike the case-insensitive
                            // lookup in GetPlatformById.
                            Platforms.RemoveAll(s => s.Id == platformId);
                            Platforms.Add(platform);
                        }
                    }

                    // The unit was just inserted, so IsLoadedCorrectly finds it again; the check
                    // fails when its installed contents are null or empty.
                    if (!IsLoadedCorrectly(platform))
                    {
                        // A Configuring unit is picked up again by the connection handler when it
                        // reports as connected, so it is re-announced as entitled.
                        platform.EnrollmentState = PlatformFleetEnrollmentState.Configuring;
                        platform.Name = platform.Id;
                        _logger.Info("Cannot get live info from " + connectedplatform.Id);
                        return;
                    }

                    // Contract and then entitlement are loaded in sequence, and only for units
                    // that passed the load check.
                    await RefreshPlatformServiceContract(platform).ConfigureAwait(true);
                    await RefreshPlatformEntitlementAsync(platform);
                }

            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }
            finally
            {
                if (PlatformRefreshed != null) PlatformRefreshed(platform);
            }
        }

        /// <summary>
        /// Replaces the unit's contract details only when the service returns a non-null first
        /// item; the bool item is not read. If the unit has no contract details, the log line
        /// throws, the exception is logged and PlatformServiceContractRefreshed is not raised.
        /// </summary>
        public async Task RefreshPlatformServiceContract(IPlatform platform)
        {
            try
            {
                Tuple<ServiceContractDetails, bool> result = await _scService.RefreshPlatformServiceContract(platform).ConfigureAwait(false);

                if (result != null && result.Item1 != null)
                {
                    platform.ServiceContractDetails = result.Item1;
                }

                _logger.Info(platform.Id + ": " + platform.ServiceContractDetails.AppId);

                if (PlatformServiceContractRefreshed != null) PlatformServiceContractRefreshed(platform);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

        }

        /// <summary>
        /// Mutates and returns its argument. Connection state and types come from the connection
        /// service entry with the exact same id; a unit not reported there gets None and a list
        /// holding only None.
        /// </summary>
        private IPlatform AssignConnection(IPlatform platformDetails)
        {
            var x = GetConnectedPlatforms().SingleOrDefault(p => p.Id == platformDetails.Id);

            if (x != null)
            {
                platformDetails.ConnectionState = x.ConnectionState;
                platformDetails.AvailableConnectionTypes = x.AvailableConnectionTypes;
            }
            else
            {
                platformDetails.ConnectionState = PlatformConnectionState.None;
                platformDetails.AvailableConnectionTypes = new List<PlatformConnectionType>() { PlatformConnectionType.None }; ;
            }


            return platformDetails;
        }

        /// <summary>
        /// Sends an "EuGetPlatformInfo" request for one unit and returns the orchestrator's result
        /// container cast to IPlatform.
        /// </summary>
        private async Task<IPlatform> GetLivePlatformById(string id, PlatformConnectionType platformConnectionType)
        {
            // The fallback is an empty product carrying only the id. On failure or an empty result
            // the caller gets an object with no content lists, and IsLoadedCorrectly then treats it
            // as not loaded.
            IPlatform platform = new DragonProduct { Id = id };
            try
            {
                // Building ServiceRequestSpecifier.
                ServiceRequestSpecifier serviceRequestSpecifier = new ServiceRequestSpecifier();
                // Each request carries a new Guid as its id.
                serviceRequestSpecifier.ServiceRequestId = Guid.NewGuid();
                serviceRequestSpecifier.UseCaseWorkItem = "EuGetPlatformInfo";
                serviceRequestSpecifier.PlatformId = id;
                serviceRequestSpecifier.PlatformConnectionType =  platformConnectionType;

                // Building Progress Reporter;
                var cts = new CancellationTokenSource();
                var progress = new Progress<ServiceRequestProgressResult>(ServiceRequestProgressReporterCallback);
                // A setting value that does not convert to an int throws here, which lands in the
                // catch and returns the fallback object.
                var initialTimeout = Convert.ToInt32(_appSettings.GetValue("InstallBaseRequestTimeout"));

                ServiceRequestResult result = await _orchestratorService.ExecuteOrchestratorAsync(serviceRequestSpecifier, cts.Token, progress).ConfigureAwait(false);

                if (result != null && result.ResultContainer != null)
                {
                    // A container of another type makes this cast throw; the catch then returns
                    // the fallback. If the log line after it throws on null content lists, the
                    // live object assigned here is still returned.
                    platform = (IPlatform)result.ResultContainer;
                    _logger.Info(string.Format("Unit Info: {0} {1} {2} {3}/{4}", platform.Id, platform.ActivationState, platform.ConnectionState, platform.EntitledContents.Count, platform.InstalledContents.Count));
                }
                
            }
            catch (Exception ex)
            {
                _logger.Info("Failed to get Trex info and contents.");
                _logger.Exception(ex);
            }

            return platform;
        }

        /// <summary>
        /// Rebuilds Platforms from two sources. Cached units take their connection state and types
        /// from the connected list by exact id, and their DisconnectionCount is reset to 0 in both
        /// branches. Connected units absent from the cache are appended, then the list is refilled
        /// with Live units first and all others after, each group ordered by Name.
        /// </summary>
        private async Task PopulatePlatformListAsync()
        {
            // This call blocks on the connection service. It returns null on failure, which is
            // treated as no connected units, so every cached unit is then marked not connected.
            List<IPlatform> connectedPlatforms = GetConnectedPlatforms() ?? new List<IPlatform>();

            try
            {
                // GetCachedPlatforms returns an empty list when the request does not complete or
                // fails.
                List<IPlatform> cachedPlatforms = await GetCachedPlatforms();

                List<IPlatform> newConnectedPlatform = new List<IPlatform>();

                lock (_platformsLock)
                {
                    if (Platforms != null)
                    {
                        // Cleared before the merge under the lock, so for that short time
                        // readers see an empty list.
                        Platforms.Clear();
                    }
                    else
                    {
                        Platforms = new List<IPlatform>();
                    }
                }

                foreach (IPlatform platform in cachedPlatforms)
                {
                    try
                    {
                        // GetConnectedPlatforms already groups by id, so this lookup finds at most
                        // one match. An exception for one unit is logged and only that unit is
                        // left out.
                        IPlatform platformExist = connectedPlatforms.SingleOrDefault(p => p.Id == platform.Id);
                        if (platformExist != null)
                        {
                            platform.ConnectionState = PlatformConnectionState.Connected;
                            platform.AvailableConnectionTypes = platformExist.AvailableConnectionTypes;
                            platform.DisconnectionCount = 0;
                        }
                        else
                        {
                            platform.ConnectionState = PlatformConnectionState.None;
                            platform.AvailableConnectionTypes = new List<PlatformConnectionType>() { PlatformConnectionType.None };
                            platform.DisconnectionCount = 0;
                        }

                        newConnectedPlatform.Add(platform);
                    }
                    catch (Exception ex)
                    {
                        _logger.Info(ex.Message);
                    }
                }

                foreach (IPlatform connectedPlatform in connectedPlatforms)
                {
                    try
                    {
                        // A connected unit whose id is also cached was already added by the first
                        // loop with its cached data, so it is skipped here.
                        IPlatform platformExist = cachedPlatforms.SingleOrDefault(p => p.Id == connectedPlatform.Id);
                        if (platformExist != null) continue;
                        newConnectedPlatform.Add(connectedPlatform);
                    }
                    catch (Exception ex)
                    {
                        _logger.Info(ex.Message);
                    }

                }


                // Example: cached A (not connected), cached C (connected, Live) and uncached B
                // (connected, Live) end up as B, C, A, because A was given only None as its
                // connection type.
                if (newConnectedPlatform.Count > 0)
                {
                    lock (_platformsLock)
                    {
                        if (Platforms == null)
                        {
                            Platforms = new List<IPlatform>();
                        }

                        //// bring connected platform first...
                        var liveConnectedPlatforms = newConnectedPlatform.Where(c => c.AvailableConnectionTypes.Contains(PlatformConnectionType.Live));
                        var entitleConnectedPlatforms = newConnectedPlatform.Where(c => !c.AvailableConnectionTypes.Contains(PlatformConnectionType.Live));

                        if (liveConnectedPlatforms != null)
                        {
                            Platforms.AddRange(liveConnectedPlatforms.OrderBy(p => p.Name));
                        }

                        if (entitleConnectedPlatforms != null)
                        {
                            Platforms.AddRange(entitleConnectedPlatforms.OrderBy(p => p.Name));
                        }
                    }
                }

                // Raised even when no units were found, in which case handlers get the cleared,
                // empty list.
                if (this.PlatformsListRefreshed != null)
                {
                    this.PlatformsListRefreshed(this.Platforms);
                }
            }
            catch(Exception ex)
            {
                _logger.Exception(ex);
            }
        }

        /// <summary>
        /// Blocks on the enrollment service, keeps the first unit for each id and returns null when
        /// anything fails, without logging the failure.
        /// </summary>
        private List<IPlatform> GetEnrolledPlatforms()
        {
            _logger.Info("PM Getting enrolled Platforms");
            List<IPlatform> enrolledPlatform = null;

            try
            {
                var cts = new CancellationTokenSource();
                var fleetProgress = new Progress<FleetEnrollmentProgressResult>(EnrollmentProgressReporterCallback);
                enrolledPlatform = _enrollmentService.GetEnrolledPlatformsAsync(cts.Token, fleetProgress).Result.GroupBy(platform => platform.Id).Select(x => x.First()).ToList();
                _logger.Info("PM Enrolled platforms - " + enrolledPlatform.Count);
            }
            catch (Exception)
            {
            }

            return enrolledPlatform;
        }

        /// <summary>
        /// Blocks on the connection service, keeps the first unit for each id and then drops every
        /// unit that does not offer a Live connection. Any failure, including the
        /// AggregateException thrown by Result, is logged and gives null.
        /// </summary>
        private List<IPlatform> GetConnectedPlatforms()
        {
            List<IPlatform> result = null;
            try
            {
                var cts = new CancellationTokenSource();
                var connectionProgress = new Progress<ConnectionProgressResult>(ConnectionProgressReporterCallback);

                result = _connectionService.GetConnectedPlatformsAsync(cts.Token, connectionProgress)
                    .Result
                    .GroupBy(platform => platform.Id)
                    .Select(x => x.First()).ToList();

                if (result.Count > 0)
                {
                    // Filter 
                    result.RemoveAll(p => !p.AvailableConnectionTypes.Contains(PlatformConnectionType.Live));
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

            return result;
        }
        /// <summary>
        /// Null or empty input gives an empty list; otherwise a list of per-unit clones in the same
        /// order.
        /// </summary>
        private List<IPlatform> ClonePlatforms(List<IPlatform> platforms)
        {
            List<IPlatform> results = new List<IPlatform>();

            if (platforms != null && platforms.Count > 0)
            {
                results = new List<IPlatform>();

                foreach (IPlatform platform in platforms)
                {
                    results.Add(ClonePlatform(platform));
                }
            }

            return results;
        }

        /// <summary>
        /// Null passes through unchanged. Properties not listed below, such as DisconnectionCount,
        /// take whatever default DragonProduct gives them. If copying throws, the message is logged
        /// and the original object is returned instead of a copy.
        /// </summary>
        private IPlatform ClonePlatform(IPlatform platform)
        {
            IPlatform result = platform;

            try
            {
                if (platform != null)
                {
                    result = new DragonProduct
                    {
                        Id = platform.Id,
                        Name = platform.Name,
                        Model = platform.Model,
                        Processor = platform.Processor,
                        DiskDrive = platform.DiskDrive,
                        OsBuild = platform.OsBuild,
                        OsName = platform.OsName,
                        AvailableConnectionTypes = platform.AvailableConnectionTypes,
                        ConnectionState = platform.ConnectionState,
                        EnrollmentState = platform.EnrollmentState,
                        ActivationState = platform.ActivationState,
                        IpAddress = platform.IpAddress,
                        AvailableMemoryStorage = platform.AvailableMemoryStorage,
                        MaxMemoryStorage = platform.MaxMemoryStorage,
                        InstalledContents = platform.InstalledContents,
                        TotalSizeOfInstalledContents = platform.TotalSizeOfInstalledContents,
                        EntitledContents = platform.EntitledContents,
                        TotalSizeOfEntitledContents = platform.TotalSizeOfEntitledContents,
                        Swappables = platform.Swappables,
                        History = platform.History,
                        ServiceContractDetails = platform.ServiceContractDetails
                    };
                }
            }
            catch(Exception ex)
            {
                _logger.Info(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// The progress reports from the orchestrator, connection and enrollment calls are received
        /// here and discarded.
        /// </summary>
        private void ServiceRequestProgressReporterCallback(ServiceRequestProgressResult obj)
        {
            
        }

        private void ConnectionProgressReporterCallback(ConnectionProgressResult progressResult)
        {
        }
        
        private void EnrollmentProgressReporterCallback(FleetEnrollmentProgressResult progressResult)
        {
        }

        /// <summary>
        /// True only when the stored copy has a non-null InstalledContents and the given unit has
        /// at least one installed content. For example, three installed contents gives true and an
        /// empty list gives false. The lookup is case-insensitive, and callers insert the unit into
        /// Platforms before calling.
        /// </summary>
        public bool IsLoadedCorrectly(IPlatform platform)
        {
            IPlatform storedPlatform = GetPlatformById(platform.Id);

            if (storedPlatform.InstalledContents == null) return false;

            return platform.InstalledContents != null && platform.InstalledContents.Count > 0;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs when the connection service reports a new connected list. It splits the units into
        /// missing, already connected and entitled, updates Platforms under the lock, then raises
        /// ConnectedPlatformsListChanged with clones.
        /// </summary>
        private async void ConnectionService_ConnectedPlatformsListChanged(object sender, List<IPlatform> connectedPlatforms)
        {
            if (_newlyConnectedPlatforms != null)
            {
                _newlyConnectedPlatforms.Clear();
            }

            // Only units that are Connected and offer Live count as connected here.
            var newConnectedPlatforms = connectedPlatforms.Where(platform => platform.ConnectionState == PlatformConnectionState.Connected && platform.AvailableConnectionTypes.Contains(PlatformConnectionType.Live)).ToList();
            List<IPlatform> missingPlatforms = null;
            List<IPlatform> alreadyConnectedPlatforms = null;
            List<IPlatform> entitledPlatform = null;
            lock (_platformsLock)
            {
                if (Platforms == null)
                {
                    Platforms = new List<IPlatform>();
                }

                if (Platforms != null)
                {
                    // Stored units whose id, trimmed and ignoring case, does not appear among the
                    // connected ones.
                    missingPlatforms = Platforms.Where(p => newConnectedPlatforms.All(c => string.Compare(c.Id.Trim(), p.Id.Trim(), true) != 0)).ToList();
                    // Connected units whose stored counterpart is already marked Connected; these
                    // need no announcement.
                    alreadyConnectedPlatforms = newConnectedPlatforms.Where(connPlatform => Platforms.Any(platform => string.Compare(platform.Id.Trim(), connPlatform.Id.Trim(), true) == 0 && platform.ConnectionState == PlatformConnectionState.Connected)).ToList();

                    //// remove already connected platform from the new connected ones
                    entitledPlatform = newConnectedPlatforms.Where(connPlatform => alreadyConnectedPlatforms.All(alreadyConnected => string.Compare(alreadyConnected.Id.Trim(), connPlatform.Id.Trim(), true) != 0)).ToList();

                    // An already connected unit whose stored copy was marked Configuring by a
                    // failed load is treated as entitled again. Example: stored X is Connected and
                    // Configuring and reappears as connected, so X is added to the entitled list
                    // and reported to listeners.
                    foreach (IPlatform platform in alreadyConnectedPlatforms)
                    {
                        // Exact id match, so a unit matched above only by ignoring case or
                        // whitespace yields null here and is not re-added.
                        IPlatform p = Platforms.SingleOrDefault(p1 => p1.Id == platform.Id);

                        if (p != null && p.EnrollmentState == PlatformFleetEnrollmentState.Configuring && platform.ConnectionState == PlatformConnectionState.Connected)
                        {
                            entitledPlatform.Add(platform);
                        }
                    }

                    if (missingPlatforms != null && missingPlatforms.Count > 0)
                    {
                        foreach (IPlatform p in missingPlatforms)
                        {
                            // Missing units stay in Platforms and are changed in place to no
                            // connection and a null connection-type list.
                            p.ConnectionState = PlatformConnectionState.None;
                            p.AvailableConnectionTypes = null;
                        }
                    }

                }


                if (entitledPlatform != null)
                {
                    foreach (IPlatform platform in entitledPlatform)
                    {
                        // Unknown units are appended as received; known ones keep their stored
                        // data and only take over the new connection state and types.
                        IPlatform exist = Platforms.SingleOrDefault(p => p.Id == platform.Id);
                        if (exist == null)
                        {
                            _logger.Info("PM new connected:" + platform.Id);
                            Platforms.RemoveAll(p => p.Id == platform.Id);
                            Platforms.Add(platform);
                        }
                        else
                        {
                            _logger.Info("PM re-connected:" + platform.Id);

                            exist.ConnectionState = platform.ConnectionState;
                            exist.AvailableConnectionTypes = platform.AvailableConnectionTypes;
                        }
                    }
                }
            }


            if (ConnectedPlatformsListChanged != null)
            {
                try
                {
                    // Raised whenever any unit is connected or missing, even if the entitled list
                    // is empty, for example when every connected unit was already connected.
                    if ((newConnectedPlatforms != null && newConnectedPlatforms.Count > 0) || (missingPlatforms != null && missingPlatforms.Count > 0))
                    {
                        ConnectedPlatformsListChanged(ClonePlatforms(entitledPlatform), ClonePlatforms(missingPlatforms));
                    }
                }
                catch (Exception ex)
                {
                    _logger.Exception(ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Sends an "EuGetCachedRfs" request and returns its result list with null entries removed.
        /// Any request state other than Completed, or any exception, leaves the empty list; the
        /// exception text is not logged.
        /// </summary>
        public async Task<List<IPlatform>> GetCachedPlatforms()
        {
            List<IPlatform> cachedPlatforms = new List<IPlatform>();
            List<string> sns = new List<string>();

            try
            {
                // Building ServiceRequestSpecifier.
                ServiceRequestSpecifier serviceRequestSpecifier = new ServiceRequestSpecifier();
                serviceRequestSpecifier.ServiceRequestId = Guid.NewGuid();
                serviceRequestSpecifier.UseCaseWorkItem = "EuGetCachedRfs";
                serviceRequestSpecifier.UserAccount = DordanorConnectionInfo.DORDANORUser;
                // The payload is the empty list created above.
                serviceRequestSpecifier.ServiceRequestPayload = sns;

                // Building Progress Reporter;
                var cts = new CancellationTokenSource();
                var progress = new Progress<ServiceRequestProgressResult>(ServiceRequestProgressReporterCallback);

                ServiceRequestResult result = await _orchestratorService.ExecuteOrchestratorAsync(serviceRequestSpecifier, cts.Token, progress).ConfigureAwait(false);

                if (result.RequestState == ServiceRequestState.Completed)
                {
                    cachedPlatforms = (List<IPlatform>)result.ResultContainer;

                    // Remove empty entries.
                    cachedPlatforms.RemoveAll(p => p == null);
                }
            }
            catch
            {
                _logger.Info("Failed to get Trex info and contents.");
            }
            finally
            {
                _logger.Info(string.Format("Cached RFs:{0}", cachedPlatforms.Count));
            }

            return cachedPlatforms;

        }

        /// <summary>
        /// Loads content for one unit through an "EuCheckLocalRepo" request, whose payload is the
        /// unit's folder under the IPS content folder as resolved by IpsDataResolver. A non-empty
        /// result replaces the content manager's entries for the unit, and the unit then gets what
        /// the content manager returns for its id. A null or empty result leaves EntitledContents
        /// unchanged and raises no entitlement event.
        /// </summary>
        public async Task RefreshPlatformEntitlementAsync(IPlatform platform)
        {
            _logger.Info("Refresh Entitlement: " + platform.Id);

            if (PlatformBusy != null) PlatformBusy(platform, MainResources.LoadingContents);
            List<IContent> contents = new List<IContent>();

            try
            {
                var cts = new CancellationTokenSource();

                ServiceRequestSpecifier serviceRequestSpecifier = new ServiceRequestSpecifier();
                serviceRequestSpecifier.ServiceRequestId = Guid.NewGuid();
                serviceRequestSpecifier.PlatformId = string.Empty;
                serviceRequestSpecifier.UseCaseWorkItem = "EuCheckLocalRepo";
                serviceRequestSpecifier.UserAccount = new UpgradeStudioUser();
                serviceRequestSpecifier.ServiceRequestPayload = Path.Combine(ApplicationConstants.Repositories.IpsContentFolder, IpsDataResolver.ResolveToSerialNumber(platform.Id));

                var progress = new Progress<ServiceRequestProgressResult>(ServiceRequestProgressReporterCallback);

                // There is no ConfigureAwait(false), so the rest of the method resumes on the
                // captured context when one exists.
                ServiceRequestResult result = await _orchestratorService.ExecuteOrchestratorAsync(serviceRequestSpecifier, cts.Token, progress);
                contents = (List<IContent>)result.ResultContainer;

                if (contents != null && contents.Count>0)
                {
                    _logger.Info("Get Local Entitilement Result:" + platform.Id + "-" + contents.Count);
                    List<IContent> oldContents = _contentManager.GetContents(platform.Id);
                    // Old entries are removed before the new ones are added, so contents from an
                    // earlier load are not kept next to the new ones.
                    _contentManager.RemoveContents(oldContents);
                    _contentManager.AddContents(contents);
                    List<IContent> newContents = _contentManager.GetContents(platform.Id);
                    _logger.Info("Local Entitilement:" + platform.Id + "-" + newContents.Count);

                    // This raises PlatformBusy a second time before PlatformEntitlementRefreshed.
                    RefreshPlatformEntitlementFromLocal(platform, newContents);
                }
            }
            catch(Exception ex)
            {
                _logger.Exception(ex);
                _logger.Info(string.Format("Error PM refresh entitlement:{0}-{1}", platform.Id, contents.Count));
            }

        }

        /// <summary>
        /// Adds the given contents to the content manager and assigns them to the unit. On failure
        /// the unit gets an empty list. PlatformEntitlementRefreshed is raised in both cases.
        /// </summary>
        private void RefreshPlatformEntitlementFromLocal(IPlatform platform, List<IContent> contentSet)
        {
            List<IContent> allRepositoryContents = new List<IContent>();
            List<IContent> entitledContents = new List<IContent>();

            try
            {
                if (PlatformBusy != null) PlatformBusy(platform, MainResources.LoadingContents);

                // Locking on the unit object serializes concurrent calls of this method for the
                // same unit.
                lock (platform)
                {
                    entitledContents = contentSet;
                    _contentManager.AddContents(entitledContents);
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                entitledContents = allRepositoryContents;
                _logger.Info(string.Format("Error PM refresh entitlement:{0}-{1}", platform.Id, allRepositoryContents.Count));

            }

            platform.EntitledContents = entitledContents;

            if (PlatformEntitlementRefreshed != null) PlatformEntitlementRefreshed(platform);

        }


        /// <summary>
        /// Same steps as RefreshPlatformEntitlementFromLocal, but without the per-unit lock, and it
        /// returns the list that was assigned. It contains no await, so it completes synchronously.
        /// </summary>
        public async Task<List<IContent>> RefreshPlatformEntitlementAsync(IPlatform platform, List<IContent> contentSet)
        {
            List<IContent> allRepositoryContents = new List<IContent>();
            List<IContent> entitledContents = new List<IContent>();

            try
            {
                if (PlatformBusy != null) PlatformBusy(platform, MainResources.LoadingContents);

                entitledContents = contentSet;
                _contentManager.AddContents(entitledContents);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                entitledContents = allRepositoryContents;
                _logger.Info(string.Format("Error PM refresh entitlement:{0}-{1}", platform.Id, allRepositoryContents.Count));

            }

            platform.EntitledContents = entitledContents;

            if (PlatformEntitlementRefreshed != null) PlatformEntitlementRefreshed(platform);
     
            return entitledContents;

        }

        /// <summary>
        /// Removes every stored unit whose id matches exactly, without taking the lock, then raises
        /// AfterPlatformsRemoved with the full list of ids passed in.
        /// </summary>
        public async Task RemovePlatforms(List<string> platformIds )
        {
            if (platformIds != null)
            {
                foreach (string sn in platformIds)
                {
                    List<IPlatform> platforms = Platforms.Where(s => s.Id == sn).ToList();
                    if (platforms != null)
                    {
                        foreach (IPlatform platform in platforms)
                        {
                            if (Platforms.SingleOrDefault(s => s.Id == platform.Id) != null)
                            {
                                Platforms.Remove(platform);
                            }
                        }
                    }
                }

                if (AfterPlatformsRemoved != null) AfterPlatformsRemoved(platformIds);
            }
        }

        /// <summary>
        /// Inserts or replaces a unit by exact id. When Platforms already exists, its connection
        /// state is then set by AssignConnection from the connection service. A unit that fails
        /// IsLoadedCorrectly is left in the list marked Configuring with its Name set to its Id,
        /// and no event is raised for it.
        /// </summary>
        public async Task AddPlatform(IPlatform newPlatformDetails, bool refreshEntitlement = false)
        {
            try
            {
                if (newPlatformDetails != null)
                {
                    #region TEMP solution for refressh connection status -v1.2.1805.0
                    bool isConnected = false;
                    // isConnected is always false, so the unit starts as None here.
                    newPlatformDetails.ConnectionState = isConnected ? PlatformConnectionState.Connected : PlatformConnectionState.None;
                    if (Platforms != null)
                    {
                        Platforms.RemoveAll(s => s.Id == newPlatformDetails.Id);
                        Platforms.Add(newPlatformDetails);
                    }
                    #endregion

                    // When Platforms is null the unit becomes the only entry and AssignConnection
                    // is not called, so its state stays None.
                    if (Platforms == null)
                    {
                        this.Platforms = new List<IPlatform>() { newPlatformDetails };
                    }
                    else
                    {
                        AssignConnection(newPlatformDetails);
                        Platforms.RemoveAll(s => s.Id == newPlatformDetails.Id);
                        Platforms.Add(newPlatformDetails);
                    }
                    

                    // The unit was inserted above, so the stored copy found by IsLoadedCorrectly
                    // is this same unit.
                    if (!IsLoadedCorrectly(newPlatformDetails))
                    {
                        newPlatformDetails.EnrollmentState = PlatformFleetEnrollmentState.Configuring;
                        newPlatformDetails.Name = newPlatformDetails.Id;
                        _logger.Info("Cannot get live info from " + newPlatformDetails.Id);
                        return;
                    }

                    if (AfterPlatformAdded != null) AfterPlatformAdded(newPlatformDetails, false);
                }
            }
            catch(Exception ex)
            {
                _logger.Exception(ex);
            }
        }
    }
}
