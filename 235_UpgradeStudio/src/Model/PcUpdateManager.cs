/*
 * Checks, downloads and installs PC content updates by sending named use-case requests to an
 * orchestrator service and comparing content versions. The constructor starts the upgrade hosted
 * process. Initialize must then be awaited: it loads saved credentials into the shared user
 * account and creates the two working lists. HasPcUpdates sorts contents into a download list or a
 * remained list and records a status, and DownloadPcUpdates acts on that stored status and those
 * lists, so it must follow a HasPcUpdates call. InstallPcUpdates does not use that state: it keeps
 * the highest version of each content Id and requests installation, and exceptions raised in each
 * request method are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;

using UpgradeStudio.HostedProcesses;
using System.Windows;

namespace UpgradeStudio.Model
{
    public class PcUpdateManager
    {
        private readonly IOrchestratorService _orchestratorService;
        /// <summary>
        /// The account object exists from construction, but its user name and password are only
        /// filled in by SetDordanorValues, which Initialize awaits.
        /// </summary>
        private readonly IUserAccount _loggedUserAccount = new UpgradeStudioUser();
        /// <summary>
        /// Orchestrator contents that are newer than the matching host entitlement or have no host
        /// entitlement at all; sent as the payload of the download request.
        /// </summary>
        private List<IContent> _downloadedContents;
        /// <summary>
        /// Host entitled contents still to be handled: with orchestrator contents present, those
        /// whose orchestrator version is not newer; otherwise those missing from the installation
        /// or installed at a lower version.
        /// </summary>
        private List<IContent> _remainedContents;
        private ILogger _logger;
        private HostsManager _hostsManager;
        /// <summary>
        /// Result of the last HasPcUpdates call; DownloadPcUpdates branches on it.
        /// </summary>
        private UpdateStatus _updateStatus;

        #region Constructor
        public PcUpdateManager(IOrchestratorService orchestratorService, HostsManager hostsManager)
        {
            _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            _orchestratorService = orchestratorService;
            _hostsManager = hostsManager;

            // The upgrade hosted process is started as soon as the manager is created, before any
            // credentials are loaded.
            _hostsManager.Run(ApplicationConstants.ProcessNames.UPGRADEPROCESSNAME);
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Credentials are loaded before the lists are created. HasPcUpdates and DownloadPcUpdates
        /// use these lists, so Initialize must be awaited first. The lists are only created here,
        /// and each HasPcUpdates call clears them before filling them again.
        /// </summary>
        public async Task Initialize()
        {
            await SetDordanorValues();

            _downloadedContents = new List<IContent>();
            _remainedContents = new List<IContent>();
        }

        public async Task<UpdateStatus> HasPcUpdates()
        {
            try
            {
                // The lists are cleared rather than reallocated, so a remained list returned
                // earlier by DownloadPcUpdates is emptied here as well.
                _downloadedContents.Clear();
                _remainedContents.Clear();

                var cancellationTokenSource = new CancellationTokenSource();

                var serviceRequestMessage = new ServiceRequestSpecifier()
                {
                    ServiceRequestId = Guid.NewGuid(),
                    PlatformId = PlatformConstants.HostName,
                    UseCaseWorkItem = "EuCheckPcUpdate",
                    UserAccount = _loggedUserAccount,
                    ServiceRequestPayload = null
                };

                var serviceRequestResult = await _orchestratorService.ExecuteOrchestratorAsync(serviceRequestMessage, cancellationTokenSource.Token,
                    new Progress<ServiceRequestProgressResult>(ReportOrchestratorProgress));

                if (serviceRequestResult.RequestState == ServiceRequestState.Completed)
                {
                    // The cast throws InvalidCastException if the completed result holds anything
                    // else; the catch below logs it and rethrows.
                    var platforms = (List<IPlatform>)serviceRequestResult.ResultContainer;

                    var orchestratorContents = new List<IContent>();
                    var hostEntitledContents = new List<IContent>();
                    var hostInstalledContents = new List<IContent>();

                    // If several platforms share an Id, the last one wins. If none matches the
                    // host, the installed list stays empty and the check below returns
                    // UpdatesUnavailable.
                    foreach (var platform in platforms)
                    {
                        if (platform.Id == PlatformConstants.HostName)
                        {
                            hostEntitledContents = platform.EntitledContents;
                            hostInstalledContents = platform.InstalledContents;
                        }

                        // The orchestrator platform is recognised by the string form of the
                        // Platform.Orchestrator enum's integer value.
                        if (platform.Id == ((int)Platform.Orchestrator).ToString())
                        {
                            orchestratorContents = platform.EntitledContents;
                        }
                    }

                    // A host reporting no installed contents always yields UpdatesUnavailable, even if
                    // entitlements exist on either side.
                    if (hostInstalledContents.Count == 0)
                    {
                        _updateStatus = UpdateStatus.UpdatesUnavailable;

                        return _updateStatus;
                    }

                    // When the orchestrator offers contents, its list is compared only with host
                    // entitlements and the installed list is not consulted. For example,
                    // orchestrator A 2.0 and B 1.0 against host entitled A 1.5 and B 1.0 queues A
                    // 2.0 for download and puts host B 1.0 in remained, giving UpdatingStarted.
                    if (orchestratorContents.Any())
                    {
                        foreach (var orchestratorContent in orchestratorContents)
                        {
                            var isOrchestratorContainsInHost = false;

                            foreach (var hostEntitledContent in hostEntitledContents)
                            {
                                if (hostEntitledContent.Id == orchestratorContent.Id)
                                {
                                    // Parts that do not parse count as 0, and versions compare
                                    // part by part, so "1.10" counts as higher than "1.9".
                                    Version orchestratorEntitledContentVersion = IpsDataResolver.GetVersion(hostEntitledContent.Version);

                                    Version orchestratorContentVersion = IpsDataResolver.GetVersion(orchestratorContent.Version);

                                    if (orchestratorContentVersion > orchestratorEntitledContentVersion)
                                    {
                                        _downloadedContents.Add(orchestratorContent);
                                    }
                                    else
                                    {
                                        _remainedContents.Add(hostEntitledContent);
                                    }

                                    isOrchestratorContainsInHost = true;
                                }
                            }

                            // An orchestrator content with no matching host entitlement is queued
                            // for download.
                            if (!isOrchestratorContainsInHost)
                            {
                                _downloadedContents.Add(orchestratorContent);
                            }
                        }
                    }
                    else if (hostEntitledContents.Any())
                    {
                        // This comparison runs only when the orchestrator list is empty. Entitled
                        // C 3.0 with C 2.0 installed goes to remained, an entitled D that is not
                        // installed goes to remained, and E 1.0 installed at 1.0 goes to neither
                        // list.
                        foreach (var hostEntitledContent in hostEntitledContents)
                        {
                            var isHostContainsInInstallation = false;

                            foreach (var hostInstalled in hostInstalledContents)
                            {
                                if (hostInstalled.Id == hostEntitledContent.Id)
                                {
                                    Version hostEntitledVersion = IpsDataResolver.GetVersion(hostEntitledContent.Version);

                                    Version hostInstalledVersion = IpsDataResolver.GetVersion(hostInstalled.Version);

                                    if (hostEntitledVersion > hostInstalledVersion)
                                    {
                                        _remainedContents.Add(hostEntitledContent);
                                    }

                                    isHostContainsInInstallation = true;
                                }
                            }

                            if (!isHostContainsInInstallation)
                            {
                                _remainedContents.Add(hostEntitledContent);
                            }
                        }
                    }

                    // Unfinished tasks take precedence, so one remained item gives UpdatingStarted
                    // even when newer downloads are also queued.
                    if (_remainedContents.Any())
                    {
                        _updateStatus = UpdateStatus.UpdatingStarted;
                    }
                    else if (_downloadedContents.Any())
                    {
                        _updateStatus = UpdateStatus.UpdatesAvailable;
                    }
                    else
                    {
                        _updateStatus = UpdateStatus.UpdatesUnavailable;
                    }

                    return _updateStatus;
                }
                else if (serviceRequestResult.ResultContainer is Exception)
                {
                    // Throwing inside the try sends the error to the catch below, so it is logged
                    // before it propagates.
                    throw serviceRequestResult.ResultContainer as Exception;
                }
                else
                {
                    throw new ApplicationException(serviceRequestResult.ResultContainer.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);

                throw;
            }
        }

        public async Task<List<IContent>> DownloadPcUpdates()
        {
            var serverContents = new List<IContent>();

            _logger.Info("Downloading");

            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                var serviceRequestMessage = new ServiceRequestSpecifier();

                // Only UpdatesAvailable builds a populated request, and its payload is the same
                // _downloadedContents list object.
                if (_updateStatus == UpdateStatus.UpdatesAvailable)
                {
                    serviceRequestMessage = new ServiceRequestSpecifier()
                    {
                        ServiceRequestId = Guid.NewGuid(),
                        PlatformId = PlatformConstants.HostName,
                        UseCaseWorkItem = "EuDownloadPcUpdate",
                        UserAccount = _loggedUserAccount,
                        ServiceRequestPayload = _downloadedContents
                    };
                }

                // For UpdatingStarted nothing is downloaded. The remained list object itself is
                // returned, so a later HasPcUpdates call clears what the caller holds.
                if (_updateStatus == UpdateStatus.UpdatingStarted)
                {
                    return _remainedContents;
                }

                var serviceRequestResult = await _orchestratorService.ExecuteOrchestratorAsync(serviceRequestMessage, cancellationTokenSource.Token,
                    new Progress<ServiceRequestProgressResult>(ReportOrchestratorProgress));

                // A request that ends in any other state does not throw here; the method returns
                // the empty list.
                if (serviceRequestResult.RequestState == ServiceRequestState.Completed)
                {
                    // The downloaded items are copied into a new list, so the caller does not hold
                    // the result container's list.
                    var downloadedKmds = (List<IContent>)serviceRequestResult.ResultContainer;

                    serverContents.AddRange(downloadedKmds);
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);

                throw;
            }

            return serverContents;
        }

        public async Task InstallPcUpdates(List<IContent> contents)
        {
            try
            {
                // Duplicate Ids are collapsed before sending, so the installation request carries
                // one item per Id, each at its highest version.
                contents = RemoveLowerVersion(contents);

                var cancellationTokenSource = new CancellationTokenSource();

                var serviceRequestMessage = new ServiceRequestSpecifier()
                {
                    ServiceRequestId = Guid.NewGuid(),
                    PlatformId = PlatformConstants.HostName,
                    UseCaseWorkItem = "EuDoSystemInstallation",
                    UserAccount = _loggedUserAccount,
                    ServiceRequestPayload = contents
                };

                var serviceRequestResult = await _orchestratorService.ExecuteOrchestratorAsync(serviceRequestMessage, cancellationTokenSource.Token,
                    new Progress<ServiceRequestProgressResult>(ReportOrchestratorProgress));

                // Any state other than Completed is turned into an exception, which the catch
                // below logs and rethrows.
                if (serviceRequestResult.RequestState != ServiceRequestState.Completed)
                {
                    if (serviceRequestResult.ResultContainer is Exception)
                    {
                        throw serviceRequestResult.ResultContainer as Exception;
                    }
                    else
                    {
                        throw new ApplicationException(serviceRequestResult.ResultContainer.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);

                throw;
            }
        }

        public async Task SetDordanorValues()
        {
            var authenticationService = new IpsAuthenticationService();
            // The saved user's password and name are copied onto the existing account object
            // rather than replacing it, so every later request uses the account this instance
            // already holds.
            var authenticationResult = await authenticationService.ReadSavedDordanorUser();

            _loggedUserAccount.SecurePassword = authenticationResult.UserAccount.SecurePassword;
            _loggedUserAccount.UserName = authenticationResult.UserAccount.UserName;
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Passed as the progress callback to each orchestrator call. Its body is empty, so
        /// progress reports have no effect.
        /// </summary>
        private void ReportOrchestratorProgress(ServiceRequestProgressResult obj)
        {
        }

        /// <summary>
        /// Returns one item per Id, choosing the highest version and ordering items by the first
        /// appearance of each Id. For example, A 1.0, B 2.0, A 1.2 gives A 1.2, B 2.0. An empty
        /// input gives an empty list.
        /// </summary>
        private List<IContent> RemoveLowerVersion(List<IContent> contents)
        {
            var result = new List<IContent>();

            if (contents.Count > 0)
            {
                foreach (var content in contents)
                {
                    // Each Id is resolved on its first occurrence only; later items with the same
                    // Id were already weighed in that pass.
                    if (result.Any(x => x.Id == content.Id))
                    {
                        continue;
                    }

                    var latestContent = content;
                    // The Where filter below captures refContent rather than latestContent, so
                    // reassigning latestContent inside the loop cannot change which items the
                    // deferred query yields.
                    var refContent = content;
                    if (contents.All(x => x.Id != content.Id))
                    {
                        result.Add(latestContent);
                        continue;
                    }

                    foreach (var lowerVersionContent in contents.Where(x => x.Id == refContent.Id))
                    {
                        if (lowerVersionContent.Id == latestContent.Id)
                        {
                            Version lowerVersion = IpsDataResolver.GetVersion(lowerVersionContent.Version);

                            Version version = IpsDataResolver.GetVersion(latestContent.Version);

                            // Unparseable parts count as 0, so any parseable positive version
                            // replaces them.
                            if (lowerVersion > version)
                            {
                                // The comparison is strict, so when versions are equal the earlier
                                // item in the list is kept.
                                latestContent = lowerVersionContent;
                            }
                        }
                    }

                    result.Add(latestContent);
                }              
            }

            return result;
        }
        #endregion
    }
}
