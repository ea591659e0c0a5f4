/*
 * Drives the page that checks enrolled units for available upgrades, lists them by content
 * category and downloads the ones the user selects. Refresh shows the busy pane and calls
 * GetEnrolledPlatforms. When the machine is online and the user is logged in, that method loads
 * the units, rebuilds the categories and starts PopulateContentRepository on the thread pool. That
 * method asks the orchestrator for updates, keeps the applicable ones, compares them with each
 * unit's installed contents and posts the result to the UI thread for sorting. DownloadAllCommand
 * gives each selected content a fresh Guid, which serves as both its download request id and its
 * progress row id, runs the downloads in the background and opens a modal progress dialog.
 * Orchestrator completion events mark progress rows by that Guid, and closing the dialog after a
 * successful download returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Command;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using System.Threading.Tasks;
using System.Threading;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using UpgradeStudio.Properties;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.View;
using System.Windows.Controls;
using Velledex.InPlant.Application.Fred.CustomUserControls;
using CustomUserControls;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using System.IO;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services;


namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// A page view model whose binding properties follow one pattern: the setter returns early when
    /// the value is unchanged, so setting the same visibility or text again sends no
    /// PropertyChanging or PropertyChanged notification.
    /// </summary>
    public class CheckForUpgradesViewModel : ViewModelBase
    {
        /// <summary>
        /// Lock object for _asyncDownloadCount, taken in ShowProgressCompletedHandler while the
        /// counter is decremented and the final status line is chosen.
        /// </summary>
        private object _lockAsyncDownloadCount = new object();
        /// <summary>
        /// Starts true and keeps that value if reading the AllowDownloadSelection setting fails.
        /// SortContentsOfRepository uses it to show or hide the category selection button and the
        /// row headers.
        /// </summary>
        private bool _allowDownloadSelection = true;
        /// <summary>
        /// Constructor.
        /// </summary>
        public CheckForUpgradesViewModel(
            IOrchestratorService orchestratorService,
            IPlatformEnrollmentService platformEnrollmentService,
            IpsConnectionService connectionService,
            IContentManager contentManager,
            IPlatformManager platformManager,
            ITrexVmListManager trexVmManager,
            INavigationManager navigationManager)
        {
            _contentManager = contentManager;
            _platformEnrollmentService = platformEnrollmentService;
            _connectionService = connectionService;
            _orchestratorService = orchestratorService;
            _platformManager = platformManager;
            _trexVmManager = trexVmManager;
            _navigationManager = navigationManager;

            // Created before SetDownloadSelection runs, because that method's catch block logs
            // through _logger. Moving that call above this line would leave _logger null when the
            // setting cannot be read.
            _logger = new Log4NetLogging(typeof(CheckForUpgradesViewModel));
            _logger.Info("GetUpdates loaded.");

            // Initialize commands...
            DownloadAllCommand = new RelayCommand(() => { PerformDownloadAllContents(); });

            SetDownloadSelection();
            // The handler marks progress rows as finished. It acts only while a progress dialog
            // view model exists and the request id is not empty, so completions raised at other
            // times are ignored.
            orchestratorService.OnExecuteRequestCompleted += OrchestratorService_OnExecuteRequestCompleted;

        }

        #region binding_property

        /// <summary>
        /// The loading pane starts visible with the default text below, so the page shows a waiting
        /// state until a check switches it to the content panel or to one of the error states.
        /// </summary>
        public const string LoadingPaneVisibilityPropertyName = "LoadingPaneVisibility";
        private System.Windows.Visibility _loadingPaneVisibility = Visibility.Visible;

        /// <summary>
        /// Gets or sets the LoadingPaneVisibility property.  This property binds visibility of loading pane panel.
        /// </summary>
        public System.Windows.Visibility LoadingPaneVisibility
        {
            get
            {
                return _loadingPaneVisibility;
            }

            set
            {
                if (_loadingPaneVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(LoadingPaneVisibilityPropertyName);
                _loadingPaneVisibility = value;
                RaisePropertyChanged(LoadingPaneVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The Display* methods overwrite this text with their message. DisplayViewNoInternetError
        /// is the exception: it leaves whatever text was set before.
        /// </summary>
        public const string GenericMessagePlaceholderPropertyName = "GenericMessagePlaceholder";
        private string _genericMessagePlaceholder = "Loading Trex list...";

        /// <summary>
        /// Gets or sets the GenericMessagePlaceholder property.  This property binds text message of loading pane panel.
        /// </summary>
        public string GenericMessagePlaceholder
        {
            get
            {
                return _genericMessagePlaceholder;
            }

            set
            {
                if (_genericMessagePlaceholder == value)
                {
                    return;
                }

                RaisePropertyChanging(GenericMessagePlaceholderPropertyName);
                _genericMessagePlaceholder = value;
                RaisePropertyChanged(GenericMessagePlaceholderPropertyName);
            }
        }

        /// <summary>
        /// The busy icon and the warning icon are toggled as a pair. The busy state shows the
        /// spinner and hides the warning, while both error states do the reverse.
        /// </summary>
        public const string GenericMessageIsBusyIconVisibilityPropertyName = "GenericMessageIsBusyIconVisibility";
        private System.Windows.Visibility _genericMessageIsBusyIconVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the GenericMessageIsBusyIconVisibility property.  This property binds visibility of generic message busy icon of loading pane panel.
        /// </summary>
        public System.Windows.Visibility GenericMessageIsBusyIconVisibility
        {
            get
            {
                return _genericMessageIsBusyIconVisibility;
            }

            set
            {
                if (_genericMessageIsBusyIconVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(GenericMessageIsBusyIconVisibilityPropertyName);
                _genericMessageIsBusyIconVisibility = value;
                RaisePropertyChanged(GenericMessageIsBusyIconVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The disconnected and connected messages are mutually exclusive. Only
        /// DisplayViewNoInternetError shows the disconnected one; the busy and general error states
        /// show the connected one.
        /// </summary>
        public const string DisconnectedMessageVisibilityPropertyName = "DisconnectedMessageVisibility";
        private System.Windows.Visibility _disconnectedMessageVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the DisconnectedMessageVisibility property.  This property binds visibility of disconnected message of loading pane panel.
        /// </summary>
        public System.Windows.Visibility DisconnectedMessageVisibility
        {
            get
            {
                return _disconnectedMessageVisibility;
            }

            set
            {
                if (_disconnectedMessageVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(DisconnectedMessageVisibilityPropertyName);
                _disconnectedMessageVisibility = value;
                RaisePropertyChanged(DisconnectedMessageVisibilityPropertyName);
            }
        }

        public const string ConnectedMessageVisibilityPropertyName = "ConnectedMessageVisibility";
        private System.Windows.Visibility _connectedMessageVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the ConnectedMessageVisibility property.  This property binds visibility of generic message panel of loading pane panel.
        /// </summary>
        public System.Windows.Visibility ConnectedMessageVisibility
        {
            get
            {
                return _connectedMessageVisibility;
            }

            set
            {
                if (_connectedMessageVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(ConnectedMessageVisibilityPropertyName);
                _connectedMessageVisibility = value;
                RaisePropertyChanged(ConnectedMessageVisibilityPropertyName);
            }
        }

        public const string GenericMessageWarningIconVisibilityPropertyName = "GenericMessageWarningIconVisibility";
        private System.Windows.Visibility _genericMessageWarningIconVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the GenericMessageWarningIconVisibility property.  This property binds visibility of generic message warning icon of loading pane panel.
        /// </summary>
        public System.Windows.Visibility GenericMessageWarningIconVisibility
        {
            get
            {
                return _genericMessageWarningIconVisibility;
            }

            set
            {
                if (_genericMessageWarningIconVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(GenericMessageWarningIconVisibilityPropertyName);
                _genericMessageWarningIconVisibility = value;
                RaisePropertyChanged(GenericMessageWarningIconVisibilityPropertyName);
            }
        }

        /// <summary>
        /// Hidden at start and shown only by DisplayContentPanel after a successful check. Both
        /// error states hide it, but DisplayViewIsBusyState leaves it as it was.
        /// </summary>
        public const string ContentPanelVisibilityPropertyName = "ContentPanelVisibility";
        private System.Windows.Visibility _contentPanelVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the ContentPanelVisibility property. This property binds visibility of content panel.
        /// </summary>
        public System.Windows.Visibility ContentPanelVisibility
        {
            get
            {
                return _contentPanelVisibility;
            }

            set
            {
                if (_contentPanelVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(ContentPanelVisibilityPropertyName);
                _contentPanelVisibility = value;
                RaisePropertyChanged(ContentPanelVisibilityPropertyName);
            }
        }

        /// <summary>
        /// PopulateContentCategories replaces the whole list, which raises the change
        /// notifications. SortContentsOfRepository and GetSelectedContents then work on the
        /// category objects inside the current list.
        /// </summary>
        public const string ContentCategoriesPropertyName = "ContentCategories";
        private List<ContentCategoryViewModel> _contentCategories = new List<ContentCategoryViewModel>();
        public List<ContentCategoryViewModel> ContentCategories
        {
            get
            {
                return _contentCategories;
            }

            set
            {
                if (_contentCategories == value)
                {
                    return;
                }

                RaisePropertyChanging(ContentCategoriesPropertyName);
                _contentCategories = value;
                RaisePropertyChanged(ContentCategoriesPropertyName);
            }
        }

        public const string DownloadAllButtonIsEnabledPropertyName = "DownloadAllButtonIsEnabled";
        private bool _downloadAllButtonIsEnabled = false;
        /// <summary>
        /// Gets or sets the DownloadAllButtonIsEnabled property.  This property indicates if download all contents button is enabled.
        /// </summary>
        public bool DownloadAllButtonIsEnabled
        {
            get
            {
                return _downloadAllButtonIsEnabled;
            }

            set
            {
                if (_downloadAllButtonIsEnabled == value)
                {
                    return;
                }

                RaisePropertyChanging(DownloadAllButtonIsEnabledPropertyName);
                _downloadAllButtonIsEnabled = value;
                RaisePropertyChanged(DownloadAllButtonIsEnabledPropertyName);
            }
        }

        public const string IsBusyIconVisibilityPropertyName = "IsBusyIconVisibility";
        private Visibility _isBusyIconVisibility = Visibility.Collapsed;

        /// <summary>
        /// Gets or sets if is busy icon is visible.
        /// </summary>
        public Visibility IsBusyIconVisibility
        {
            get
            {
                return _isBusyIconVisibility;
            }
            set
            {
                if (_isBusyIconVisibility == value) return;
                RaisePropertyChanging(IsBusyIconVisibilityPropertyName);
                _isBusyIconVisibility = value;
                RaisePropertyChanged(IsBusyIconVisibilityPropertyName);
            }
        }

        public const string IsBusyMessageStringPropertyName = "IsBusyMessageString";
        private string _isBusyMessageString = string.Empty;
        /// <summary>
        /// Gets or sets the IsBusyMessageString property.  
        /// </summary>
        public string IsBusyMessageString
        {
            get
            {
                return _isBusyMessageString;
            }

            set
            {
                if (_isBusyMessageString == value)
                {
                    return;
                }

                RaisePropertyChanging(IsBusyMessageStringPropertyName);
                _isBusyMessageString = value;
                RaisePropertyChanged(IsBusyMessageStringPropertyName);
            }
        }


        /// <summary>
        /// Bound to the download-all action. It downloads whatever is selected across all
        /// categories at the moment of the click, and does nothing when no content is selected.
        /// </summary>
        public RelayCommand DownloadAllCommand { get; private set; }

        #endregion

        private void SetDownloadSelection()
        {
            try
            {
                // If reading this setting throws, the catch logs the fact and
                // _allowDownloadSelection keeps its default of true.
                _allowDownloadSelection = Settings.Default.AllowDownloadSelection;
            }
            catch (Exception)
            {
                _logger.Info("AllowDownloadSelection app settings is not defined.");
            }

        }

        /// <summary>
        /// Shows the busy pane, pings the DORDANOR service, then starts loading enrolled units without
        /// awaiting, so this returns before the content list is filled. The load is skipped while a
        /// previous call still holds _isPageBusy.
        /// </summary>
        public async Task Refresh()
        {
            _logger.Info(@"GetUpdates refreshed.");
            this.DisplayViewIsBusyState(MainResources.CheckingUpdatesMessage);

            _logger.Info("Trying to connect to DORDANOR service....");
            PingService.PingDordanor(DordanorConnectionInfo.Container);
            if (_isPageBusy == false)
            {
                // The returned task is discarded, so nothing here observes its outcome;
                // GetEnrolledPlatforms catches its own exceptions and shows OperationFailed. That
                // method contains no await, so its platform lookup and category setup finish
                // before this line returns.
                this.GetEnrolledPlatforms().ConfigureAwait(false);
            }

            // The application-wide busy flag is cleared once the load has been started. The
            // loading pane set above stays visible until the background check switches it.
            ApplicationInfo.Instance.IsBusy = false;
        }

        /// <summary>
        /// Only awaits Refresh, so it has the same busy guard and the same fire-and-forget loading.
        /// </summary>
        public async Task ReapplyCache()
        {
            await Refresh();
            return;
        }

        /// <summary>
        /// On ready to download page, we need this to populate Platforms tab, and attach platform attributes to each contents.
        /// </summary>
        /// <returns></returns>
        public async Task GetEnrolledPlatforms()
        {
            // This is the flag Refresh checks before calling. Because the method has no await it
            // runs synchronously, and the finally clears the flag before the background
            // PopulateContentRepository task started below has finished. The guard therefore
            // covers only the lookup and the category setup.
            _isPageBusy = true;
            List<IPlatform> upgradeablePlatforms;

            try
            {
                //check internet and dordanor user areconnected
                if (!DordanorConnectionInfo.InternetConnection)
                {
                    // With no internet, the disconnected message is shown and control falls out of
                    // the if chain to the finally without loading anything.
                    DisplayViewNoInternetError();
                }
                else if (!DordanorConnectionInfo.DORDANORUserIsLoggedIn)
                {
                    DisplayViewGeneralError(MainResources.GetUpdatesOnConnectedNotLoggedInMessage);
                    // The return still passes through the finally, so _isPageBusy is reset.
                    return;
                }
                else
                {
                    // Only units reported by the platform manager are checked. An empty list shows
                    // the no-activated-unit error instead of an empty content panel.
                    upgradeablePlatforms = _platformManager.GetPlatforms();
                    if (upgradeablePlatforms.Count > 0)
                    {
                        // Stored first because PopulateContentRepository sends this list as the
                        // payload of the check request.
                        this._platforms = upgradeablePlatforms;

                        // Categories are rebuilt on the calling thread before the background check
                        // starts, so SortContentsOfRepository later fills these new category
                        // objects.
                        PopulateContentCategories();
                        // The check runs on the thread pool and is not awaited. Its own try/catch
                        // reports failures through the loading pane.
                        Task.Run(() => { this.PopulateContentRepository(); }).ConfigureAwait(false);
                    }
                    else
                    {
                        DisplayViewGeneralError(MainResources.NoActivatedUnitMessage);
                        _logger.Info("No enrolled Trex units detected.");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the platform lookup or the category setup ends here, showing
                // the generic failure text with the warning icon.
                DisplayViewGeneralError(MainResources.OperationFailed);
                _logger.Exception(e);
            }
            finally
            {
                _isPageBusy = false;
            }

        }


        /// <summary>
        /// Lets us know  if platforms is connected or not. 
        /// </summary>
        /// <returns></returns>
        async Task<List<IPlatform>> GetConnectedPlatform()
        {
            // The same token source is shared by the connection call and the ten-second delay it
            // races against.
            var cancelSource = new CancellationTokenSource();

            TimeSpan limit = new TimeSpan(0, 0, 10);

            //executes asynchronous operation
            var connectionPlatform = _connectionService.GetConnectedPlatformsAsync(cancelSource.Token, new Progress<ConnectionProgressResult>(ConnectionProgressReporter));

            //task.WhenAny: completes as soon as either the connection task or the timeout completes.
            if ((await Task.WhenAny(connectionPlatform, Task.Delay(limit, cancelSource.Token))) == connectionPlatform)
            {
                // Reached only when the connection task wins the race. The existing list object is
                // cleared and refilled rather than replaced, so a caller still holding the earlier
                // list sees it change.
                if (_connectedPlatforms == null)
                    _connectedPlatforms = new List<IPlatform>();
                _connectedPlatforms.Clear();
                // The task has already completed here, so Result does not block. A faulted task
                // would rethrow its error as an AggregateException.
                var allPlatforms = connectionPlatform.Result;

                if (allPlatforms.Count > 0)
                {
                    foreach (var item in allPlatforms)
                    {
                        // Counts the UsbSerial entries of one platform. For example, a platform
                        // offering UsbSerial plus one other type counts 1 and is kept, while one
                        // without UsbSerial counts 0 and is left out.
                        int noOfconnection = 0;

                        foreach (var itemType in item.AvailableConnectionTypes)
                        {
                            if (itemType == PlatformConnectionType.UsbSerial)
                            {
                                noOfconnection += 1;
                            }
                        }
                        if (noOfconnection > 0)
                        {
                            _connectedPlatforms.Add(item);
                            _logger.Info("CONNECTED : " + item.Id);
                        }
                    }
                }
                else
                {
                    _logger.Warn("No connected Trex units detected.");
                }
            }
            else
            {
                // On timeout the list is left as it was: either the result of an earlier call or
                // null if no earlier call finished.
                _logger.Warn("Timeout on getting connected Trex units.");
            }

            // A caller may get null, an empty list, or only the platforms that have a UsbSerial
            // connection.
            return _connectedPlatforms;

        }
        /// <summary>
        /// Switches from the loading pane to the content panel and clears the global busy flag. The
        /// icons and messages inside the pane are left unchanged for the next time it is shown.
        /// </summary>
        private void DisplayContentPanel()
        {
            ApplicationInfo.Instance.IsBusy = false;
            LoadingPaneVisibility = System.Windows.Visibility.Collapsed;
            ContentPanelVisibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Busy state: the spinner and the connected message are shown, and the warning and the
        /// disconnected message are hidden. The content panel's visibility is not changed, so it
        /// can stay visible beneath a later check.
        /// </summary>
        private void DisplayViewIsBusyState(string message)
        {

            ApplicationInfo.Instance.IsBusy = true;
            LoadingPaneVisibility = System.Windows.Visibility.Visible;
            GenericMessagePlaceholder = message;

            GenericMessageIsBusyIconVisibility = System.Windows.Visibility.Visible;
            GenericMessageWarningIconVisibility = System.Windows.Visibility.Collapsed;

            ConnectedMessageVisibility = Visibility.Visible;
            DisconnectedMessageVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Error state with a message: the warning icon replaces the spinner, the connected-style
        /// message area is used, the content panel is hidden and the global busy flag is cleared.
        /// </summary>
        private void DisplayViewGeneralError(string message)
        {
            ApplicationInfo.Instance.IsBusy = false;
            LoadingPaneVisibility = System.Windows.Visibility.Visible;
            ContentPanelVisibility = System.Windows.Visibility.Collapsed;
            GenericMessagePlaceholder = message;

            GenericMessageIsBusyIconVisibility = Visibility.Collapsed;
            GenericMessageWarningIconVisibility = Visibility.Visible;

            ConnectedMessageVisibility = Visibility.Visible;
            DisconnectedMessageVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same as the general error, except that the disconnected message is shown and the
        /// placeholder text is not replaced.
        /// </summary>
        private void DisplayViewNoInternetError()
        {
            ApplicationInfo.Instance.IsBusy = false;
            LoadingPaneVisibility = System.Windows.Visibility.Visible;
            ContentPanelVisibility = System.Windows.Visibility.Collapsed;

            GenericMessageIsBusyIconVisibility = System.Windows.Visibility.Collapsed;
            GenericMessageWarningIconVisibility = System.Windows.Visibility.Visible;

            ConnectedMessageVisibility = System.Windows.Visibility.Collapsed;
            DisconnectedMessageVisibility = System.Windows.Visibility.Visible;

        }

        /// <summary>
        /// On every check refresh get all the latest approved upgradeable contents.
        /// </summary>
        private async void PopulateContentRepository()
        {
            _logger.Info("Checking for upgrades...");
            // Reset at the start of each check, so a check that fails leaves an empty list instead
            // of the previous result.
            _contentsToDownload = new List<IContent>();
            CancellationTokenSource cts = new CancellationTokenSource();
            ServiceRequestResult getUpdatesTask;

            // Each check gets a new request id, and the request carries the platform list stored
            // by GetEnrolledPlatforms.
            var serviceSpec = new ServiceRequestSpecifier()
            {
                ServiceRequestId = Guid.NewGuid(),
                UseCaseWorkItem = "EuCheckMultiplePlatformUpdates",
                UserAccount = DordanorConnectionInfo.DORDANORUser,
                ServiceRequestPayload = this._platforms
            };

            try
            {
                IsCheckingUpdates = true; // to prevent double click on  downoad again
                // Because of ConfigureAwait(false), the code after this await may run off the UI
                // thread. That is why the sort below is posted to the dispatcher.
                getUpdatesTask = await _orchestratorService.ExecuteOrchestratorAsync(serviceSpec, cts.Token, new Progress<ServiceRequestProgressResult>(ReportOrchestratorProgress)).ConfigureAwait(false);
                IsCheckingUpdates = false;
                // Only the Completed state reads results. Every other state goes to the else
                // branch, which maps DORDANOR error text.
                if (getUpdatesTask.RequestState == ServiceRequestState.Completed)
                {
                    // ResultContainer is cast directly. Anything other than a List<IContent>
                    // throws InvalidCastException, which the catch below turns into
                    // OperationFailed.
                    var contentRepository = (List<IContent>)getUpdatesTask.ResultContainer;
                    List<IContent> upgradeableContents = new List<IContent>();
                    List<IContent> validUpgrades = new List<IContent>();
                    if (contentRepository.Count > 0)
                    {
                        // Docs and resources are never offered on this page. If only those came
                        // back, the next test shows CheckingUpdatesUnavailableMessage.
                        contentRepository = contentRepository.Where(c => c.ContentType != Content.DocsAndResources).ToList();
                    }
                    if (contentRepository.Count > 0)
                    {
                        _logger.Info("Operation success.");
                        // The loading pane shows LoadingContents while filtering and the
                        // entitlement comparison run.
                        DisplayViewIsBusyState(MainResources.LoadingContents);
                        foreach (var item in contentRepository)
                        {
                            // System images are always kept. Every other type, whether listed in
                            // the switch or handled by default, is kept only when IsAnUpdate is
                            // true. For example, a Firmware item with IsAnUpdate false is dropped,
                            // while a SystemImage with IsAnUpdate false is kept.
                            if (item.ContentType == Content.SystemImage)
                            {
                                upgradeableContents.Add(item);
                            }
                            else
                            {
                                switch (item.ContentType)
                                {
                                    case Content.Firmware:
                                    case Content.Update:
                                    case Content.ServerConfiguration:
                                    case Content.Application:
                                        {
                                            if (item.IsAnUpdate)
                                            {
                                                upgradeableContents.Add(item);
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            if (item.IsAnUpdate) // needed to add this if in order to recheck the compatibility of the zip
                                            {
                                                upgradeableContents.Add(item);
                                            }
                                            break;
                                        }
                                }
                            }
                        }
                        // The distinct target platforms are taken so that each unit's installed
                        // contents are compared once against all of its candidate upgrades.
                        var platformIds = upgradeableContents.Select(p => p.TargetPlatform).Distinct();
                        foreach (var platformId in platformIds)
                        {
                            // When the manager returns null for a target, that target's contents
                            // are skipped and never reach validUpgrades.
                            var platform = this._platformManager.GetPlatformById(IpsDataResolver.ResolveToPlatformId(platformId));
                            if (platform != null)
                            {
                                // Contents are matched by comparing TargetPlatform with the
                                // serial-number form of the id, while the lookup above uses the
                                // platform-id form of the same value.
                                var contentForCheck = upgradeableContents.Where(c => c.TargetPlatform == IpsDataResolver.ResolveToSerialNumber(platformId)).ToList();
                                if (contentForCheck != null)
                                {
                                    var installed = platform.InstalledContents;
                                    // Installed contents are reduced to one entry per
                                    // TargetPlatform, Id and Version. For example, two installed
                                    // records of the same content at version 2.1 on one unit
                                    // become one record before the comparison.
                                    var dupeInstalled = installed.GroupBy(g => new { g.TargetPlatform, g.Id, g.Version }).Select(s => s.First()).ToList();
                                    // Its return value is added as a sequence of contents, so only
                                    // contents it returns become valid upgrades.
                                    var result = this._contentManager.ComparePlatformEntitlementAsync(platformId, dupeInstalled, contentForCheck);
                                    validUpgrades.AddRange(result);
                                }

                            }
                        }
                        // The sort changes category view models bound to the view, so it is posted
                        // to the UI dispatcher. BeginInvoke returns at once, so the panel may be
                        // shown and _contentsToDownload set before the sort has run.
                        Application.Current.Dispatcher.BeginInvoke(new Action<List<IContent>>(SortContentsOfRepository), validUpgrades);
                        DisplayContentPanel();

                        this._contentsToDownload = validUpgrades;
                        IsReadyForDownload = true;

                    }
                    else
                    {
                        DisplayViewGeneralError(MainResources.CheckingUpdatesUnavailableMessage);
                    }
                }
                else
                {
                    var message = MainResources.OperationFailed;
                    bool inform = false;
                    // Only exceptions whose message starts with "[IPS-DORDANOR" are mapped to a
                    // specific DORDANOR message. Every other failure shows the generic OperationFailed
                    // text.
                    if (getUpdatesTask.ResultContainer is Exception && ((Exception)getUpdatesTask.ResultContainer).Message.StartsWith("[IPS-DORDANOR"))
                    {
                        inform = true;
                        // The mapper writes inform as an out value, which replaces the true
                        // assigned just above.
                        message = ResourceMessageMapper.GetDORDANORMessage(((Exception)getUpdatesTask.ResultContainer).Message, out inform);
                    }
                    DisplayViewGeneralError(message);
                    _logger.Info("Operation failed.");
                }
            }
            catch (Exception e)
            {
                // Cleared here and again after the try, so the flag ends false whichever path
                // runs.
                IsCheckingUpdates = false;
                DisplayViewGeneralError(MainResources.OperationFailed);
                _logger.Exception(e);
            }
            IsCheckingUpdates = false;
        }


        /// <summary>
        /// Sorts the contents based on their catergory.
        /// </summary>
        /// <param name="contentRepository">The content repository.</param>
        private void SortContentsOfRepository(List<IContent> contentRepository)
        {

            // Runs on the UI thread through the dispatcher. Each category is emptied first so
            // repeated checks do not pile up rows from earlier runs.
            foreach (var category in this.ContentCategories)
            {
                category.ContentsViewModel.Contents.Clear();
                // When selection is allowed, row headers and the category button are shown.
                // Otherwise only column headers are shown and the button is Hidden, so it is
                // invisible but still takes its layout space.
                if (this._allowDownloadSelection)
                {
                    category.ContentsViewModel.ContentHeaderVisibility = DataGridHeadersVisibility.All;
                    category.ContentsViewModel.ContentCategoryButtonVisibility = Visibility.Visible;
                }
                else
                {
                    category.ContentsViewModel.ContentHeaderVisibility = DataGridHeadersVisibility.Column;
                    category.ContentsViewModel.ContentCategoryButtonVisibility = Visibility.Hidden;
                }
            }

            // Fills the just-emptied categories from contentRepository through the content
            // handler.
            _trexVmManager.ContentHandler.SortContents(contentRepository, this.ContentCategories);
            foreach (var category in this.ContentCategories)
            {
                // Categories that received contents show their update indicator and start fully
                // selected, so Download All takes every listed update unless the user deselects
                // some. Empty categories hide the indicator.
                if (category.ContentsViewModel.Contents.Count > 0)
                {
                    category.AvailableUpdateVisibility = System.Windows.Visibility.Visible;
                    category.ContentsViewModel.IsSelectedAll = true;
                    category.ContentsViewModel.SelectAllContents();
                }
                else
                {
                    category.AvailableUpdateVisibility = System.Windows.Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// Populate the content category list with view model data.
        /// </summary>
        private void PopulateContentCategories()
        {
            // The old list is cleared and then replaced by the list SetContentCategories builds;
            // the setter raises the notifications. The six types passed leave out SystemImage and
            // DocsAndResources.
            this.ContentCategories.Clear();
            // do not inlude System image
            ContentCategories = _trexVmManager.ContentHandler.SetContentCategories(new List<Content>
            {
                Content.Firmware,
                Content.Update,
                Content.CorePackage,
                Content.Driver,
                Content.ServerConfiguration,
                Content.Application,
            });
        }

        private void PerformDownloadAllContents()
        {
            // Selected items are gathered from every category in category order and passed to the
            // shared download path.
            var contents = GetSelectedContents();
            PerformDownload(contents);
        }
        private void PerformDownload(List<IContent> contents)
        {
            //Launch the progress report view model, initialize reportItem list and the progress report dialog.
            if (contents != null && contents.Count > 0)
            {
                // A null or empty list skips everything, so no dialog opens and no download
                // starts.
                Dictionary<Guid, IContent> contentsToDownload = new Dictionary<Guid, IContent>();
                List<ProgressReportItem> reportItems = new List<ProgressReportItem>();

                foreach (var content in contents)
                {
                    // One Guid per content is both the progress row Id (as a string) and the
                    // ServiceRequestId used in DownloadContents.
                    // OrchestratorService_OnExecuteRequestCompleted relies on that match to mark
                    // the right row.
                    Guid serviceRedpuestId = Guid.NewGuid();
                    //create progress report item
                    var reportItem = CreateProgressReportItem(content, serviceRedpuestId);
                    reportItems.Add(reportItem);

                    //add content to be downloaded
                    contentsToDownload.Add(serviceRedpuestId, content);
                }

                //Prep and launch background task for downloading, then show progress dialog
                Task.Run(new Action(() => { DownloadContents(contentsToDownload); }));
                // The dialog is created on the UI thread because it is a window. Completions that
                // arrive before its view model exists are dropped by the null check in the
                // completion handler.
                Application.Current.Dispatcher.BeginInvoke(new Action<List<ProgressReportItem>>(LaunchProgressDialog), reportItems);
            }
        }

        /// <summary>
        /// Downloads the specified contents/updates.
        /// </summary>
        /// <param name="contents">The contents.</param>
        private async void DownloadContents(Dictionary<Guid, IContent> contents)
        {

            // An empty dictionary does nothing, so neither the counts nor the refresh run.
            if (contents.Count > 0)
            {
                // Worked example: with three contents, where two requests return content lists and
                // one returns a null ResultContainer, the result is sucDl 2 and errDl 1. The two
                // lists are merged into downloadedContents and the unit list is refreshed with
                // them.
                int sucDl = 0;
                int errDl = 0;
                List<IContent> downloadedContents = new List<IContent>();
                List<Task> downloads = new List<Task>();
                List<Task<ServiceRequestResult>> downloadResults = new List<Task<ServiceRequestResult>>();
                try
                {
                    foreach (var entry in contents)
                    {
                        Task<ServiceRequestResult> downloadTask = null;

                        try
                        {
                            CancellationTokenSource cts = new CancellationTokenSource();
                            // The payload is a two-element array holding the content folder
                            // constant first and the content second. This is the order the
                            // EuGetPlatformUpdate request receives them in.
                            var appRepoPayload = new object[2];
                            appRepoPayload[0] = UpgradeStudioConstants.Repositories.IpsContentFolder;
                            appRepoPayload[1] = entry.Value;

                            // ServiceRequestId is the dictionary key created in PerformDownload,
                            // which ties this request to its progress row.
                            var populateAppRepoPayload = new ServiceRequestSpecifier()
                            {
                                ServiceRequestId = entry.Key,
                                UseCaseWorkItem = "EuGetPlatformUpdate",
                                PlatformId = entry.Value.TargetPlatform,
                                ServiceRequestPayload = appRepoPayload,
                                UserAccount = DordanorConnectionInfo.DORDANORUser
                            };

                            // Each request runs on the thread pool, so all downloads in the
                            // dictionary proceed concurrently.
                            downloadTask = Task.Run(async () =>
                            {
                                return await _orchestratorService.ExecuteOrchestratorAsync(populateAppRepoPayload, cts.Token, new Progress<ServiceRequestProgressResult>(ReportOrchestratorProgress));
                            });

                            // With OnlyOnRanToCompletion, the continuation runs only when the
                            // download task finished without fault or cancellation; otherwise the
                            // continuation itself is cancelled.
                            downloads.Add(downloadTask.ContinueWith(cont =>
                            {
                                lock (downloadedContents)
                                {
                                if (cont.IsCompleted)
                                {
                                    // Get the different results
                                    if (cont.Result.ResultContainer != null)
                                    {
                                        // The cast throws if ResultContainer holds something other
                                        // than a List<IContent>. That exception faults the
                                        // continuation and is logged by the second WaitAll below.
                                        var resultWindIn = (List<IContent>)cont.Result.ResultContainer;

                                        if (resultWindIn != null)
                                        {
                                            downloadedContents.AddRange((List<IContent>)cont.Result.ResultContainer);
                                            // The counters and the list are updated from
                                            // continuations that may run at the same time, so they
                                            // are guarded by a lock. The continuations are kept in
                                            // downloads and waited for before the counts are read.
                                            sucDl++;
                                            // Indexing [0] requires at least one content in the
                                            // returned list.
                                            _logger.Info("Downloaded OK: " + resultWindIn[0].Id);
                                        }
                                    }

                                    else
                                    {
                                        errDl++;
                                        _logger.Info("Downloaded FAIL: " + entry.Value.Id);
                                    }
                                }
                                else
                                {
                                    errDl++;
                                    _logger.Info("Downloaded FAIL: " + entry.Value.Id);
                                }
                                }
                            }, TaskContinuationOptions.OnlyOnRanToCompletion));

                            downloadResults.Add(downloadTask);
                        }

                        catch (Exception ex)
                        {
                            // Errors while building or starting one request are counted as
                            // failures, and the loop moves on to the next content.
                            errDl++;
                            _logger.Info("Download error ");
                            _logger.Exception(ex);
                        }
                    }
                    // If any download task faulted or was cancelled, WaitAll throws
                    // AggregateException here. This skips the counting and refresh below and
                    // reaches the outer catch, which shows FailedDownload in the progress dialog.
                    Task.WaitAll(downloadResults.ToArray());
                    // A continuation that throws, as one reading a failed download's result does,
                    // is logged here, so the other downloads' counts still decide the refresh.
                    try
                    {
                        Task.WaitAll(downloads.ToArray());
                    }
                    catch (AggregateException ex)
                    {
                        _logger.Exception(ex);
                    }
                    _logger.Info("Download Done : Success " + sucDl + ". Failed " + errDl + ".");
                    // Navigation back and the unit list refresh both depend on at least one
                    // success. When every download fails, neither _successfullDownload nor
                    // IsReadyForDownload changes.
                    if (sucDl > 0)
                    {
                        // Read by GotoPreviousPage when the progress dialog closes.
                        this._successfullDownload = true;
                        IsReadyForDownload = false;

                        Task.Delay(new TimeSpan(0, 0, 0, 3));
                        // Null entries inside returned result lists are removed before the
                        // refresh.
                        var nullContents = downloadedContents.Where(c => c == null).ToList();
                        if (nullContents.Count > 0)
                        {
                            foreach (var content in nullContents)
                            {
                                downloadedContents.Remove(content);
                            }
                            _logger.Info("Downloaded Removed NULL: " + nullContents.Count);
                        }
                        // Not awaited. The refresh method logs its own exceptions.
                        RefreshTvmListAfterDownload(downloadedContents).ConfigureAwait(false);

                    }
                }
                catch (Exception ex)
                {
                    _logger.Exception(ex);
                    // The field is copied to a local because CloseDialogHandler can set it to null
                    // between the check and the call.
                    var dialogVm = _progressDialogVm;
                    if (dialogVm != null)
                    {
                        dialogVm.ShowMessage(MainResources.FailedDownload);
                    }
                }
            }
        }

        private List<IContent> GetSelectedContents()
        {
            // Only items whose IsSelected is true are collected. An empty result makes
            // PerformDownload do nothing.
            List<IContent> selectedContents = new List<IContent>();

            foreach (var category in ContentCategories)
            {
                var selectedCnt = category.ContentsViewModel.Contents.Where(c => c.IsSelected).ToList();
                if (selectedCnt.Count > 0)
                {
                    selectedContents.AddRange(selectedCnt);
                }
            }
            return selectedContents;
        }

        #region process_handlers

        /// <summary>
        /// Creates an instance of progress report item for the specified content.
        /// </summary>
        /// <param name="content">The content to be downloaded.</param>
        /// <param name="reportItemId">The id of the report item.</param>
        /// <returns></returns>
        private ProgressReportItem CreateProgressReportItem(IContent content, Guid reportItemId)
        {
            // Every row starts as Downloading. Path.GetFileName keeps only the last segment of
            // Location, so a Location ending in pkg\fw.zip gives fw.zip.
            ProgressReportItem reportItem = new ProgressReportItem
            {
                Id = reportItemId.ToString(),
                Status = ProgressStatus.Downloading,
                Unit = content.TargetPlatform,
                ContentType = EnumDescriptor.GetDescription(content.ContentType),
                Name = content.Name,
                Version = content.Version,
                FileName = Path.GetFileName(content.Location)
            };

            return reportItem;
        }

        /// <summary>
        /// Updates progress report view model for a completed progress and show a user-friendly message.
        /// </summary>
        /// <param name="succcessCount">Status of the completed report item.</param>
        private void ShowProgressCompletedHandler(int succcessCount)
        {
            // Does nothing when the dialog is closed or its DataContext is not the progress view
            // model, so a completion that arrives after closing changes nothing.
            if (_progressDialog != null
                && _progressDialog.DataContext != null
                && _progressDialog.DataContext is ProgressReportDialogViewModel)
            {
                lock (_lockAsyncDownloadCount)
                {
                    // Each call decrements the counter under the lock, and the final status is
                    // written once the counter is at or below zero. With the counter at its
                    // initial 0, the first call already reaches -1 and writes the status.
                    _asyncDownloadCount--;
                    if (_asyncDownloadCount <= 0)
                    {
                        ProgressReportDialogViewModel dataContext = _progressDialog.DataContext as ProgressReportDialogViewModel;
                        // For example, 3 successes out of 4 rows formats DownloadCompleteMany with
                        // 3 and 4, while 1 or 0 successes use DownloadCompleteSingle.
                        if (succcessCount > 1)
                        {
                            dataContext.ProgressStatus = string.Format(UpgradeStudioResources.DownloadCompleteMany, succcessCount, _progressDialogVm.ReportItems.Count);
                        }
                        else
                        {
                            dataContext.ProgressStatus = string.Format(UpgradeStudioResources.DownloadCompleteSingle, succcessCount, _progressDialogVm.ReportItems.Count);
                        }
                    }
                    // The description is cleared on every call, even when the counter has not yet
                    // reached zero.
                    _progressDialogVm.ProgressDescription = string.Empty;
                }
            }
        }

        /// <summary>
        /// View model event handler for CloseButtonClicked event.
        /// </summary>
        private void ProgressReportDialogCloseHandler()
        {
            // Closing is posted to the dispatcher, so the window is closed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(CloseDialogHandler));
        }

        /// <summary>
        /// Closes the progress report dialog.
        /// </summary>
        private void CloseDialogHandler()
        {
            // Closes the window if it is still open, then hides the background overlay.
            if (_progressDialog != null)
            {
                _progressDialog.Close();
            }

            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Collapsed);
            // Both references are cleared, so later completion events and
            // ShowProgressCompletedHandler find no dialog and do nothing.
            _progressDialog = null;
            _progressDialogVm = null;

            ApplicationInfo.Instance.IsBusy = false;

            //GO TO GetUpdates(back) page when sucessfull dl.
            this.GotoPreviousPage();
        }

        /// <summary>
        /// Creates an instance of progress report dialog with the specified list of progress report items.
        /// </summary>
        /// <param name="reportItems"></param>
        private void LaunchProgressDialog(List<ProgressReportItem> reportItems)
        {
            // The close callback passed here is ProgressReportDialogCloseHandler, which routes to
            // CloseDialogHandler on the dispatcher.
            _progressDialog = new ProgressReportDialog();
            _progressDialogVm = new ProgressReportDialogViewModel(reportItems, ProgressReportDialogCloseHandler);

            _progressDialogVm.OnCancelButtonClicked += OnProgressReportDialogCancel;
            _progressDialogVm.OnCompletion += ProgressDialog_OnCompletion;

            _progressDialog.DataContext = _progressDialogVm;
            _progressDialog.Owner = ApplicationHandler.ParentWindow;
            _progressDialogVm.Title = UpgradeStudioResources.DownloadingTitle;
            // With more than one item, for example 3, DownloadingMany is formatted with that
            // count; a single item uses DownloadingSingle.
            if (reportItems.Count > 1)
            {
                _progressDialogVm.ProgressDescription =
                    string.Format(UpgradeStudioResources.DownloadingMany, _progressDialogVm.ReportItems.Count);
            }
            else
            {
                _progressDialogVm.ProgressDescription =
                    string.Format(UpgradeStudioResources.DownloadingSingle, _progressDialogVm.ReportItems.Count);
            }

            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Visible);
            // ShowDialog is modal and returns only when the dialog closes. The owner window and
            // the background overlay are set before it is shown.
            _progressDialog.ShowDialog();
        }
        #endregion


        #region event_handlers

        /// <summary>
        /// A callback handler for Enrollment Service Progress Reporter
        /// </summary>
        /// <param name="progress">Progress data</param>
        private void EnrollmentProgressReporter(FleetEnrollmentProgressResult progress)
        {
        }

        /// <summary>
        /// A callback handler for Platform connection Progress Reporter
        /// </summary>
        /// <param name="progress">A connection progress data</param>
        private void ConnectionProgressReporter(ConnectionProgressResult progress)
        {
        }

        /// <summary>
        /// A callback handler for Orchestrator Progress Reporter
        /// </summary>
        /// <param name="progress">A progress data from the Orchestrator</param>
        private void ReportOrchestratorProgress(ServiceRequestProgressResult progress)
        {
        }

        /// <summary>
        /// Event handler upon completion of getting Upgradeable Contents.
        /// </summary>
        /// <param name="contents"></param>
        private void ContentCategory_OnProcessContents(List<IContent> contents)
        {
            // Downloads one category's contents through the same path as Download All.
            PerformDownload(contents);
        }

        private void OnProgressReportDialogCancel()
        {
            // Cancelling is not supported: the user only sees a message box, and the downloads
            // keep running.
            System.Windows.MessageBox.Show(UpgradeStudioResources.MsgBoxUnableToCancelOperationUpgradeStudio);
        }

        #endregion

        #region handlers


        /// <summary>
        /// Event handler for the progress report dialog completion event.
        /// </summary>
        /// <param name="successCount"></param>
        private void ProgressDialog_OnCompletion(int successCount)
        {
            // Switches to the UI thread before the dialog's view model is touched.
            Application.Current.Dispatcher.BeginInvoke(new Action<int>(ShowProgressCompletedHandler), successCount);
        }

        /// <summary>
        /// Event handler for OrchestratorService Completing Request events.
        /// </summary>
        /// <param name="serviceRequestId">The service request id.</param>
        /// <param name="state">The completion state.</param>
        private void OrchestratorService_OnExecuteRequestCompleted(Guid serviceRequestId, ServiceRequestState state)
        {
            // Completions that arrive while no dialog view model exists, or that carry an empty
            // Guid, are ignored.
            if (_progressDialogVm != null && serviceRequestId != Guid.Empty)
            {
                ProgressStatus status = ProgressStatus.OperationSuccess;
                // Any state other than Completed, including cancellation, marks the row as failed.
                if (state != ServiceRequestState.Completed)
                {
                    status = ProgressStatus.OperationFailed;
                }
                // The row is looked up by the Guid string, which matches the Id set in
                // CreateProgressReportItem.
                _progressDialogVm.SetReportItemToComplete(serviceRequestId.ToString(), status);
            }
        }
        private void GotoPreviousPage()
        {
            // Navigates only after a successful download. LastView Activate leads to LandingPage,
            // and any other LastView leads back to that view.
            if (this._successfullDownload)
            {
                _navigationManager.GotoView(_navigationManager.LastView == ViewType.Activate ? ViewType.LandingPage : _navigationManager.LastView);
            }
        }

        /// <summary>
        /// Re-create new view model of upgradeable platforms to refresh the trex list
        /// </summary>
        private async Task RefreshTvmListAfterDownload(List<IContent> addedContents)
        {
            try
            {
                ApplicationInfo.Instance.IsBusy = false;
                // Drops entries whose ContentType is the enum's default value.
                List<IContent> contents = addedContents.Where(c => c.ContentType != default(Content) && c != null).ToList();
                _logger.Info("Refresh After Download: " + contents.Count);
                if (contents != null && contents.ToList().Count > 0)
                {
                    Action action = null;
                    // The platform list is read here, outside the task, so the refresh works on
                    // the list as it is at this point.
                    var allOldPlatforms = this._platformManager.GetPlatforms();
                    action = () =>
                    {
                        _trexVmManager.RefreshOldTvmPlatforms(allOldPlatforms, contents.ToList());

                    };
                    // The task is not awaited, so exceptions thrown inside RefreshOldTvmPlatforms
                    // are not caught by this try.
                    Task.Run(action);
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }
        }

        #endregion

        #region object_lifetime

        private Velledex.InPlant.Application.Fred.Common.Interfaces.IPlatform _platform;

        /// <summary>
        /// Sent as the payload of the update-check request. It is set in GetEnrolledPlatforms only
        /// when at least one unit exists.
        /// </summary>
        private List<Velledex.InPlant.Application.Fred.Common.Interfaces.IPlatform> _platforms;

        /// <summary>
        /// Plain public fields, so changing them raises no notifications. IsCheckingUpdates is true
        /// while the check request is outstanding; IsReadyForDownload is set after a successful
        /// check and cleared after a successful download.
        /// </summary>
        public bool IsCheckingUpdates;
        public bool IsReadyForDownload;


        private IPlatformEnrollmentService _platformEnrollmentService;

        private IPlatformConnectionService _connectionService;

        private IOrchestratorService _orchestratorService;
        /// <summary>
        /// The logger.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// The downloading asynchronous count.
        /// </summary>
        private int _asyncDownloadCount;

        /// <summary>
        /// The progress report dialog view model.
        /// </summary>
        private ProgressReportDialogViewModel _progressDialogVm;

        /// <summary>
        /// The progress report dialog view.
        /// </summary>
        private ProgressReportDialog _progressDialog;
        /// <summary>
        /// Connected platforms.
        /// </summary>
        private List<IPlatform> _connectedPlatforms;

        /// <summary>
        /// The contents manager.
        /// </summary>
        private IContentManager _contentManager;

        /// <summary>
        /// The platform manager.
        /// </summary>
        private IPlatformManager _platformManager;

        /// <summary>
        /// The trex view model list manager.
        /// </summary>
        private ITrexVmListManager _trexVmManager;

        /// <summary>
        /// The is page busy indicator.
        /// </summary>
        private bool _isPageBusy;
        /// <summary>
        /// Holds the valid upgrades from the last successful check, and is reset to an empty list
        /// at the start of each check.
        /// </summary>
        private List<IContent> _contentsToDownload;
        private INavigationManager _navigationManager;


        /// <summary>
        /// Set when at least one download succeeds; GotoPreviousPage reads it when the progress
        /// dialog closes.
        /// </summary>
        bool _successfullDownload = false;

        #endregion
    }
}
