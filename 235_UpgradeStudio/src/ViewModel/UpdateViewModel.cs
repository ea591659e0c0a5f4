/*
 * Lets the user pick activated units, sorts their available and installed contents into category
 * lists, and installs or uninstalls chosen contents through the orchestrator service while a
 * progress dialog reports progress. An install groups contents per unit under a fresh request
 * Guid, validates them, opens the dialog on the UI thread, and only then lets a background task,
 * released by _launchResetEvent, start one orchestrator call per connected unit, which on success
 * is followed by a registration call. Both calls update _installProgressResultList under
 * _progressLock, and SyncProgressReportAndRefresh, called as units end, counts
 * _installUninstallProcessCount down and at zero signals the completion waiter. Closing the dialog
 * clears this run state.
 */
#region Namespaces

using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.CustomUserControls;
using CustomUserControls;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.Status.Fred;
using ISettings = Velledex.InPlant.Common.Configurations.ISettings;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ValidationResult = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.ValidationResult;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
#endregion

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class UpdateViewModel : ViewModelBase
    {

        #region Private Fields
        private static readonly object SyncLock = new object();
        private readonly object _lock = new object();
        /// <summary>
        /// Settings reader for the application configuration. Only RegistrationDelayTime is read
        /// from it: the seconds to wait after a restart before registering installed contents.
        /// </summary>
        private readonly ISettings _appSettings = new AppConfigSettings(Configuration.Application);
        private readonly IPlatformEnrollmentService _enrollmentService;
        private readonly IOrchestratorService _orchestratorService;
        private readonly IValidationService _validationService;
        private readonly ILogger _logger;
        /// <summary>
        /// Guards the progress results, _hasTimedOut and progress dialog updates. These are touched
        /// from install tasks, orchestrator progress callbacks and the completion event. Monitor
        /// locks are reentrant, so Orchestrator_InstallProgress can call ShowPercentageCompletion,
        /// which takes this lock again on the same thread.
        /// </summary>
        private readonly object _progressLock = new object();
        /// <summary>
        /// Set by LaunchProgressDialogHandler once _progressDialogVm exists. The background install
        /// or uninstall task blocks on it so it never reports into a dialog that has not been built
        /// yet. Being auto-reset, one Set releases one waiting run.
        /// </summary>
        private readonly AutoResetEvent _launchResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Signals that the current run has finished. It is set when the unit counter reaches zero
        /// and when a registration call starts. SetProgressReportDialogToCompletion waits on it for
        /// at most 60 seconds, and it is reset when the dialog closes.
        /// </summary>
        private readonly AutoResetEvent _installUninstallResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Serialises decrements of _installUninstallProcessCount together with the _processType
        /// check and reset, since units finish on different threads.
        /// </summary>
        private readonly object _processCountLock = new object();
        /// <summary>
        /// One entry per unit in the current install run, found by PlatformId, by
        /// NotifyTrexInstallationId (the unit's install request Guid) or by ContentRegistrationId
        /// (the registration request Guid). Lookups use Single or SingleOrDefault, so a run must
        /// hold at most one entry per unit. The list is cleared only when the progress dialog
        /// closes.
        /// </summary>
        private readonly List<InstallProgressResult> _installProgressResultList = new List<InstallProgressResult>();
        /// <summary>
        /// Restart waits keyed by unit model Id. Item1 is released by OnPlatformConnectionChanged
        /// when the unit reconnects after a successful install; Item2 is the longest wait in
        /// milliseconds. Dictionary.Add throws on a repeated key, so a unit can appear once per run
        /// until the dialog close clears it.
        /// </summary>
        private readonly Dictionary<string, Tuple<AutoResetEvent, int>> _installResetEventList = new Dictionary<string, Tuple<AutoResetEvent, int>>();

        private ProgressReportDialog _progressDialog;
        /// <summary>
        /// Once set by a timeout, progress callbacks, percentage updates and completion events stop
        /// touching the dialog for the rest of the run. CloseDialogHandler clears it.
        /// </summary>
        private bool _hasTimedOut;
        /// <summary>
        /// Defaults to true and is overwritten from the AllowInstallSelection setting.
        /// SortContentsOfRepository uses it to show or hide the selection header and category
        /// button.
        /// </summary>
        private bool _allowInstallSelection = true;
        private List<ContentCategoryViewModel> _contentCategories = new List<ContentCategoryViewModel>();
        private NoticeTrexRestartViewModel _noticeTrexVm;
        private ProgressReportDialogViewModel _progressDialogVm;
        /// <summary>
        /// Chooses install or uninstall wording in the dialog. It also decides whether
        /// OnExecuteRequestCompleted maps request ids through the progress results. It is set
        /// before each run starts.
        /// </summary>
        private bool _isInstalling;
        private string _genericMessagePlaceholder = "Loading Trex list...";
        private string _contentMessagePlaceholder = MainResources.TrexListSelectActivatedUnit;
        private Visibility _genericMessageIsBusyIconVisibility = Visibility.Collapsed;
        private Visibility _genericMessageWarningIconVisibility = Visibility.Collapsed;
        private Visibility _contentPaneVisibility = Visibility.Collapsed;
        private string _contentFormHeader = string.Empty;
        private ObservableCollection<TrexViewModel> _selectedTrexesVMs = new ObservableCollection<TrexViewModel>();
        private bool _isFilterEnabled = true;
        private int _selectedType = -1;
        private List<IPlatform> _enrolledPlatforms;
        private List<IPlatform> _connectedPlatforms;
        /// <summary>
        /// Unknown means no counted run is active, so SyncProgressReportAndRefresh ignores calls.
        /// It is set to Install or Uninstall per unit inside the run loop.
        /// </summary>
        private ProcessType _processType;
        /// <summary>
        /// Units still to finish in the current run. It starts at the number of unit groups and is
        /// counted down to zero by SyncProgressReportAndRefresh.
        /// </summary>
        private int _installUninstallProcessCount;
        private IPlatformManager _platformManager;
        private IContentManager _contentManager;
        private ITrexVmListManager _trexVmManager;

        #endregion Private Fields

        #region Public Fields
        public ObservableCollection<TrexViewModel> TrexVMs
        {
            get
            {
                return _trexVMs;
            }
            // Notifies on every assignment, even of the same collection, unlike the setters below
            // that return early on equal values.
            set
            {
                RaisePropertyChanging(TrexVMsPropertyName);
                _trexVMs = value;
                RaisePropertyChanged(TrexVMsPropertyName);
            }
        }

        public List<ContentCategoryViewModel> ContentCategories
        {
            get
            {
                return _contentCategories;
            }
            set
            {
                // The comparison is by reference. Assigning a new list with the same items still
                // notifies, while re-assigning the same instance does nothing.
                if (_contentCategories == value)
                {
                    return;
                }

                RaisePropertyChanging(ContentCategoriesPropertyName);
                _contentCategories = value;
                RaisePropertyChanged(ContentCategoriesPropertyName);
            }
        }

        private Visibility _disconnectedActivationVisibility;
        /// <summary>
        /// Set once in the constructor from the login flag of the connection info.
        /// </summary>
        public Visibility DisconnectedActivationVisibility
        {
            get
            {
                return _disconnectedActivationVisibility;
            }
            set
            {
                if (_disconnectedActivationVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging("DisconnectedActivationVisibility");
                _disconnectedActivationVisibility = value;
                RaisePropertyChanged("DisconnectedActivationVisibility");
            }
        }
        public Visibility TrexListLoadingPaneVisibility
        {
            get
            {
                return _trexListLoadingPaneVisibility;
            }
            set
            {
                if (_trexListLoadingPaneVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(TrexListLoadingPaneVisibilityPropertyName);
                _trexListLoadingPaneVisibility = value;
                RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
            }
        }

        public string GenericMessagePlaceholder
        {
            get
            {
                return _genericMessagePlaceholder;
            }
            set
            {
                // String equality is by value, so setting the same text again raises nothing.
                if (_genericMessagePlaceholder == value)
                {
                    return;
                }

                RaisePropertyChanging(GenericMessagePlaceholderPropertyName);
                _genericMessagePlaceholder = value;
                RaisePropertyChanged(GenericMessagePlaceholderPropertyName);
            }
        }

        public string ContentMessagePlaceholder
        {
            get
            {
                return _contentMessagePlaceholder;
            }
            set
            {
                if (_contentMessagePlaceholder == value)
                {
                    return;
                }

                RaisePropertyChanging(ContentMessagePlaceholderPropertyName);
                _contentMessagePlaceholder = value;
                RaisePropertyChanged(ContentMessagePlaceholderPropertyName);
            }
        }

        public Visibility GenericMessageIsBusyIconVisibility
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

        public Visibility GenericMessageWarningIconVisibility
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

        public Visibility TrexListPaneVisibility
        {
            get
            {
                return _trexListPaneVisibility;
            }
            set
            {
                if (_trexListPaneVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(TrexListPaneVisibilityPropertyName);
                _trexListPaneVisibility = value;
                RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
            }
        }

        public Visibility ContentPaneVisibility
        {
            get
            {
                return _contentPaneVisibility;
            }
            set
            {
                if (_contentPaneVisibility == value)
                {
                    return;
                }

                // Only the changed notification is raised here, without the changing notification
                // the other setters send.
                _contentPaneVisibility = value;
                RaisePropertyChanged(ContentPaneVisibilityPropertyName);
            }
        }

        public Visibility ContentPaneMessageVisibility
        {
            get
            {
                return _contentPaneMessageVisibility;
            }
            set
            {
                if (_contentPaneMessageVisibility == value)
                {
                    return;
                }

                _contentPaneMessageVisibility = value;
                RaisePropertyChanged(ContentPaneMessageVisibilityPropertyName);
            }
        }

        public string ContentFormHeader
        {
            get
            {
                return _contentFormHeader;
            }
            set
            {
                if (_contentFormHeader == value)
                {
                    return;
                }

                _contentFormHeader = value;
                RaisePropertyChanged(ContentFormHeaderPropertyName);
            }
        }

        public TrexViewModel SelectedTrex
        {
            get
            {
                return _selectedTrexViewModel;
            }
            set
            {
                // Reference comparison: selecting the same TrexViewModel instance again raises no
                // notification.
                if (_selectedTrexViewModel == value)
                {
                    return;
                }        

                RaisePropertyChanging(SelectedTrexPropertyName);
                _selectedTrexViewModel = value;
                RaisePropertyChanged(SelectedTrexPropertyName);
            }
        }

        public ObservableCollection<TrexViewModel> SelectedTrexes
        {
            get
            {
                return _selectedTrexesVMs;
            }
            set
            {
                if (_selectedTrexesVMs == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedTrexesPropertyName);
                _selectedTrexesVMs = value;
                RaisePropertyChanged(SelectedTrexesPropertyName);
            }
        }

        public bool IsFilterEnabled
        {
            get
            {
                return _isFilterEnabled;
            }
            // There is no equality check, so every set notifies even when the value is unchanged.
            set
            {
                RaisePropertyChanging(IsFilterEnabledName);
                _isFilterEnabled = value;
                RaisePropertyChanged(IsFilterEnabledName);
            }
        }

        public int SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                if (_selectedType == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedTypePropertyName);
                _selectedType = value;
                RaisePropertyChanged(SelectedTypePropertyName);
            }
        }
        #endregion

        #region Commands
        public RelayCommand InstallAllCommand { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Stores the services, then prepares state in the order the later code relies on. The
        /// install-selection setting is read before any sorting, and categories are built with
        /// their install and uninstall callbacks. Only afterwards are the orchestrator, platform
        /// and unit-list events hooked, so their handlers run only once categories exist.
        /// </summary>
        public UpdateViewModel(IOrchestratorService orchestratorService, IValidationService validationService, IPlatformManager platformManager, IContentManager contentManager, ITrexVmListManager trexVmManager)
        {
            _contentManager = contentManager;
            _orchestratorService = orchestratorService;
            _validationService = validationService;
            _platformManager = platformManager;
            _trexVmManager = trexVmManager;
            
            // The logger is named after the declaring type found by reflection on the running
            // constructor, which is UpdateViewModel.
            _logger = new FredLog4NetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            // Runs ExecuteInstallAll on a thread-pool task, so prompts and dialog set-up reach the
            // UI through the dispatcher instead of running on the caller. The command has no
            // can-execute predicate and is always enabled.
            InstallAllCommand = new RelayCommand(() =>
                                        Task.Factory.StartNew(() => ExecuteInstallAll()));

            // Visible only while the connection info reports no logged-in user. It is read once
            // here and not updated later in this class.
            DisconnectedActivationVisibility = DordanorConnectionInfo.DORDANORUserIsLoggedIn ? Visibility.Collapsed : Visibility.Visible;

            _logger.Info("InstallUpdates loaded.");

            SetInstallSelection();
            PopulateContentCategories();

            // Orchestrator completion events mark report rows as Success or Error in
            // OrchestratorService_OnExecuteRequestCompleted.
            _orchestratorService.OnExecuteRequestCompleted += OrchestratorService_OnExecuteRequestCompleted;            

            // Connection changes drive the restart handshake in OnPlatformConnectionChanged and
            // can also refresh the unit list.
            _platformManager.ConnectedPlatformsListChanged += OnPlatformConnectionChanged;

            // Re-sorts the content lists after a unit's contents change, if that unit is selected.
            _trexVmManager.RefreshTvmAfterUpdate += OnRefreshTvmAfterUpdate;
            _trexVmManager.RefreshTrexModel += OnRefreshTrexModel;          
        }

        private void OnRefreshTrexModel(TrexViewModel tvm)
        {
        }

        /// <summary>
        /// Queues SortContentsOfRepository on the UI dispatcher with the changed unit. The sort
        /// then does nothing unless the unit is among SelectedTrexes. A null unit is ignored here
        /// rather than triggering a full re-sort.
        /// </summary>
        private void OnRefreshTvmAfterUpdate(TrexViewModel tvm)
        {
            _logger.Info("UP refreshTvmAferUpdate");
            if (tvm != null)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    new Action<TrexViewModel>(SortContentsOfRepository), tvm);
            }
        }

        #endregion Constructor

        #region Private Methods

        void SetInstallSelection()
        {
            try
            {
                // Reading an undefined setting throws. The catch logs it and leaves
                // _allowInstallSelection at its default of true.
                _allowInstallSelection = UpgradeStudio.Properties.Settings.Default.AllowInstallSelection;
            }
            catch (Exception) { _logger.Info("AllowInstallSelection app settings is not defined."); }
        }

        /// <summary>
        /// Counts one unit of the current run as finished. Example: a run of three units sets the
        /// counter to 3, and three calls take it to 2, 1 and 0. The last call signals
        /// _installUninstallResetEvent and sets _processType back to Unknown, so any further call
        /// before the next run changes nothing.
        /// </summary>
        void SyncProgressReportAndRefresh()
        {
            lock (_processCountLock)
            {
                if (_processType != ProcessType.Unknown)
                {
                    _installUninstallProcessCount--;

                    if (_installUninstallProcessCount == 0)
                    {
                        _installUninstallResetEvent.Set();
                        _processType = ProcessType.Unknown;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the activated units of the selection and shows the content pane.
        /// </summary>
        /// <param name="trexViewModels">Selected unit view models</param>
        public void HandleTrexSelection(IList trexViewModels)
        {
            // The previous selection is dropped first. A null or empty list therefore leaves
            // nothing selected and shows the prompt to select an activated unit.
            SelectedTrexes.Clear();
            
            if (trexViewModels != null && trexViewModels.Count > 0)
            {
                // Get the True TrexView Models
                foreach (TrexViewModel tvm in trexViewModels)
                {
                    // Only non-null, activated units are kept. The foreach casts every item, so
                    // the list must hold only TrexViewModel instances or nulls.
                    if (tvm != null && tvm.PlatformIsActivated)
                        SelectedTrexes.Add(tvm);
                }
            }

            DisplayContentPane();
        }

        /// <summary>
        /// Check the numbers of availalbe trexes and display the apprpriate pane.            
        /// </summary>
        private void DisplayContentPane()
        {
            // Hidden first, then each branch sets the final visibility. With no kept units the
            // message is shown and the pane collapsed. One unit titles the pane with its name; two
            // or more use the shared multiple-units header. Both non-empty cases re-sort the
            // categories for the new selection.
            ContentPaneVisibility = Visibility.Hidden;

            switch (SelectedTrexes.Count)
            {
                case 0:
                    ContentMessagePlaceholder = MainResources.TrexListSelectActivatedUnit;
                    ContentPaneMessageVisibility = Visibility.Visible;
                    ContentPaneVisibility = Visibility.Collapsed;
                    break;
                case 1:
                    ContentFormHeader = SelectedTrexes[0].Model.Name + " " + MainResources.TrexUnitSelected;
                    ContentPaneMessageVisibility = Visibility.Collapsed;
                    ContentPaneVisibility = Visibility.Visible;
                    SortContentsOfRepository();
                    break;
                default:
                    ContentFormHeader = MainResources.MultipleTrexUnitsSelected;
                    ContentPaneMessageVisibility = Visibility.Collapsed;
                    ContentPaneVisibility = Visibility.Visible;
                    SortContentsOfRepository();
                    break;
            }
        }

        /// <summary>
        /// Runs on a worker task from InstallAllCommand. Collects the contents marked IsSelected in
        /// each selected unit's entitled list, across all units, and hands them to PerformInstall
        /// as one batch. Units with no model are skipped.
        /// </summary>
        private void ExecuteInstallAll()
        {
            List<IContent> contents = new List<IContent>();

            foreach (TrexViewModel tvm in SelectedTrexes)
            {
                if (tvm != null && tvm.Model != null)
                {
                    List<IContent> trexContents = tvm.Model.EntitledContents.Where(x => x.IsSelected).ToList();

                    if (trexContents != null && trexContents.Count > 0)
                    {
                        contents.AddRange(trexContents);
                    }
                }
            }

            PerformInstall(contents);
        }

        /// <summary>
        /// Steps run in this order: grouping, validation, user confirmation, optional restart
        /// notice, dialog launch, then a background loop that starts one install per connected
        /// unit. Nothing happens for a null or empty list. Errors stop the run after a message box
        /// and warnings ask Yes or No; only without an error or a declined warning does the run
        /// start.
        /// </summary>
        private async void PerformInstall(List<IContent> contents)
        {
            if (contents != null && contents.Count > 0)
            {
                _logger.Info("Perform Install " + contents.Count);

                // Step 1: Categorize contents per Trex
                var categorizedContentList = CategorizeContentsByTrex(contents);

                // Step 2: Validate the contents to be installed
                var validationResult = ValidateContentsToInstall(categorizedContentList);

                bool continueInstall = true;
                if (validationResult.HasError)
                {
                    continueInstall = false;
                    string msg = string.Empty;
                    // With several invalid results, the results are grouped by suggestion text and
                    // only the first group's text is shown. Example: suggestions A, B, A form
                    // groups A and B, so the message is A.
                    if (validationResult.InvalidResults.Count > 1)
                    {
                        var resultGroup = validationResult.InvalidResults.GroupBy(p => p.SuggestionMessage).Distinct().ToList();
                        foreach (var item in resultGroup)
                        {
                            if (!string.IsNullOrWhiteSpace(msg))
                                break;

                            msg = item.Key;
                            break;
                        }
                    }
                    else
                    {
                        // A single invalid result shows its own suggestion text.
                        msg = validationResult.InvalidResults.ToArray()[0].SuggestionMessage;
                    }

                    // Message boxes must be shown on the UI thread. Invoke blocks this thread
                    // until the user closes the box.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        MessageBox.Show(System.Windows.Application.Current.MainWindow, msg, MainResources.Warning, MessageBoxButton.OK, MessageBoxImage.Asterisk));
                }
                else if (validationResult.HasWarning)
                {
                    // Suggestions of all warnings are joined with a blank line between them.
                    // Example: suggestions S1 and S2 give S1, a blank line, then S2. The format
                    // below then adds two line breaks and the continue question.
                    string suggestionMessages = string.Empty;
                    string warningMessages = string.Empty;
                    foreach (ValidationResult vr in validationResult.WarningResults)
                    {
                        suggestionMessages = string.IsNullOrWhiteSpace(suggestionMessages) ? vr.SuggestionMessage : suggestionMessages + "\n\n" + vr.SuggestionMessage;
                        warningMessages = string.IsNullOrWhiteSpace(warningMessages) ? vr.ValidationMessage : warningMessages + "\n\n" + vr.ValidationMessage;
                    }

                    if (!string.IsNullOrWhiteSpace(suggestionMessages))
                    {
                        // Placeholder {1} is used twice, so two newlines separate the suggestions
                        // from the question.
                        suggestionMessages = String.Format("{0}{1}{1}{2}", suggestionMessages, Environment.NewLine, MainResources.WouldYouLikeToContinue);
                    }

                    // Invoke runs synchronously, so continueInstall is final before it is read
                    // below. The prompt is shown once for each open window of type MainWindow,
                    // which is first made the application's main window. Any answer other than Yes
                    // cancels; with no such window open there is no prompt and the install goes
                    // ahead.
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        foreach (Window win in Application.Current.Windows)
                        {
                            if (win.GetType() == typeof(MainWindow))
                            {
                                Application.Current.MainWindow = win;
                                MessageBoxResult result = MessageBox.Show(Application.Current.MainWindow, suggestionMessages, MainResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (result != MessageBoxResult.Yes)
                                {
                                    continueInstall = false;
                                }
                            }
                        }
                    }));
                }

                if (continueInstall)
                {
                    bool needsRestart = contents.Any(x => x.InstallType == Velledex.InPlant.Common.DataTransferObjects.InstallType.Reboot);

                    // _isInstalling must be true before the dialog is launched so the dialog gets
                    // install titles. The counter starts at the number of unit groups and counts
                    // down as units end.
                    _isInstalling = true;
                    _installUninstallProcessCount = categorizedContentList.Count;

                    // A single content with InstallType.Reboot makes every unit in this run take
                    // the restart path.
                    if (needsRestart)
                    {
                        // When the setting allows, the restart notice is shown modally on the UI
                        // thread. Invoke returns only after the notice closes, so _noticeTrexVm,
                        // created inside LaunchNoticeOfTrexRestartDialog, is set when
                        // IsDoNotShowMessageAgain is read. That value is inverted into the setting
                        // and saved.
                        bool showNoticeTrexRestart = UpgradeStudio.Properties.Settings.Default.ShowNoticeTrexRestart;

                        if ((showNoticeTrexRestart))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(LaunchNoticeOfTrexRestartDialog);

                            UpgradeStudio.Properties.Settings.Default.ShowNoticeTrexRestart = 
                                !_noticeTrexVm.IsDoNotShowMessageAgain; 
                            UpgradeStudio.Properties.Settings.Default.Save();
                        }
                    }

                    // Only queues the dialog on the dispatcher; the task below waits for it.
                    ShowProgressReportDialog(categorizedContentList);

                    Task.Factory.StartNew(() =>
                    {
                        // Blocks until LaunchProgressDialogHandler has created _progressDialogVm
                        // and set the launch event.
                        _launchResetEvent.WaitOne();

                        // The countdown shows one overall estimate for the whole run, computed
                        // from all unit groups.
                        TimeSpan timeout = ComputeInstallOverallTimeoutValue(categorizedContentList);
                        _progressDialogVm.ShowProcessingTime(timeout);
                        _progressDialogVm.RunProcessingTimeCountDown();

                        // The loop starts the units one after another, but each connected unit's
                        // install runs in its own task, so installs of several units overlap.
                        foreach (var tuple in categorizedContentList)
                        {
                            TrexViewModel trexVm = tuple.Item1;
                            List<IContent> contentList = tuple.Item2;
                            Guid serviceRequestId = tuple.Item3;

                            // A connected unit's ServiceRequestId is the group's Guid. That Guid
                            // is also the Id of all its report rows and its
                            // NotifyTrexInstallationId. The registration step later uses the
                            // separate ContentRegistrationId Guid made below.
                            if (IsConnected(trexVm.Model))
                            {
                                _processType = ProcessType.Install;

                                // The phase 1 timeout depends on this unit's contents only.
                                TimeSpan installOperationTimeout = TimeoutMath.InstallPhase1Timeout(contentList);

                                // One token source per unit, shared by the orchestrator call, the
                                // timeout delay and the later registration call.
                                CancellationTokenSource cts = new CancellationTokenSource();
                                // The payload's PlatformId is the model Id converted by
                                // SetPlatformId. The progress result keeps the raw model Id used
                                // for all lookups.
                                ServiceRequestSpecifier executeInstallPayload = new ServiceRequestSpecifier
                                {
                                    ServiceRequestId = serviceRequestId,
                                    UseCaseWorkItem = "EuDoPlatformInstallation",
                                    PlatformId = SetPlatformId(trexVm.Model.Id),
                                    ServiceRequestPayload = contentList,
                                    UserAccount = DordanorConnectionInfo.DORDANORUser
                                };

                                InstallProgressResult installProgressResult = new InstallProgressResult
                                {
                                    PlatformId = trexVm.Model.Id,
                                    NotifyTrexInstallationId = serviceRequestId.ToString(),
                                    ContentRegistrationId = Guid.NewGuid().ToString()
                                };

                                // Added before the install task starts, so progress callbacks and
                                // OrchCallToInstall can find it.
                                _installProgressResultList.Add(installProgressResult);

                                // On the restart path, an event and its wait limit in milliseconds
                                // are stored for this unit, and its registration state starts at
                                // NotStarted.
                                if (needsRestart)
                                {
                                    AutoResetEvent installResetEvent = new AutoResetEvent(false);
                                    int timeoutValue = (int)TimeoutMath.InstallRestartTimeout(contentList).TotalMilliseconds;
                                    _installResetEventList.Add(trexVm.Model.Id, new Tuple<AutoResetEvent, int>(installResetEvent, timeoutValue));

                                    installProgressResult.ContentRegistrationState = OperationState.NotStarted;
                                    installProgressResult.NeedsRestart = true;
                                }

                                // The continuation runs only if the started task faults. It then
                                // counts the unit as finished and shows the inner exception's
                                // message.
                                var task = Task.Factory.StartNew(() => OrchCallToInstall(executeInstallPayload, cts, installOperationTimeout, trexVm, needsRestart));
                                task.ContinueWith
                                (
                                    (t) =>
                                    {
                                        SyncProgressReportAndRefresh();
                                        MessageBox.Show(t.Exception.InnerException.Message);
                                    },
                                CancellationToken.None,
                                TaskContinuationOptions.OnlyOnFaulted,
                                TaskScheduler.Current
                                );
                            }
                            else
                            {
                                // A unit that is not connected is not sent to the orchestrator and
                                // gets no progress result. Its rows are marked Error with the
                                // InstallMakeSureTrexConnectedUSB message, and it is counted as
                                // finished straight away. _processType is set first so the
                                // count-down is not ignored.
                                _processType = ProcessType.Install;

                                if (_progressDialogVm != null)
                                {
                                    _progressDialogVm.SetReportItemToComplete(serviceRequestId.ToString(), ProgressStatus.Error);
                                    _progressDialogVm.ShowMessage(MainResources.InstallMakeSureTrexConnectedUSB);
                                    
                                }

                                SyncProgressReportAndRefresh();
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Groups the contents by selected unit, matching each content's TargetPlatform serial
        /// number to the unit's model Id serial number regardless of case. Units with no match are
        /// left out, and contents matching no selected unit are dropped. Example: selected units A
        /// and B, with contents a1 and a2 for A and c1 for an unselected unit, give one group (A,
        /// [a1, a2], new Guid).
        /// </summary>
        private List<Tuple<TrexViewModel, List<IContent>, Guid>> CategorizeContentsByTrex(List<IContent> contents)
        {
            var categorizedContentList = new List<Tuple<TrexViewModel, List<IContent>, Guid>>();

            foreach (var trex in SelectedTrexes)
            {
                if (contents.Any(x => string.Compare(trex.Model.Id.ResolveToSerialNumber(), x.TargetPlatform.ResolveToSerialNumber(), true) == 0))
                {
                    var trexContentList = contents.Where(x => string.Compare(trex.Model.Id.ResolveToSerialNumber(), x.TargetPlatform.ResolveToSerialNumber(), true) == 0).ToList();

                    // Each group gets its own Guid, used later as the unit's install request id
                    // and report row Id.
                    categorizedContentList.Add(new Tuple<TrexViewModel, List<IContent>, Guid>(trex, trexContentList, Guid.NewGuid()));
                }
            }

            return categorizedContentList;
        }

        /// <summary>
        /// Validates each unit as it would look after the install. A TrexProduct copy whose
        /// EntitledContents are the contents to install is passed to the validation service. Errors
        /// and warnings from all units are merged into one result, with lists created when the
        /// first error or warning appears.
        /// </summary>
        private ValidationResults ValidateContentsToInstall(List<Tuple<TrexViewModel, List<IContent>, Guid>> categorizedContentList)
        {
            ValidationResults returnResult = new ValidationResults();

            // Becomes true once any content of any unit has IsCertified false; one extra warning
            // with the untrusted-source suggestion is then added. Example: unit 1 all certified
            // and unit 2 with one uncertified content give exactly one added warning. After it
            // turns true, later units are not checked.
            bool isDependencyVerified = false;
            if (categorizedContentList != null && categorizedContentList.Count > 0)
            {
                foreach (var categorizedContent in categorizedContentList)
                {
                    TrexViewModel trexViewModel = categorizedContent.Item1;
                    List<IContent> trexInstallContents = categorizedContent.Item2;

                    if (trexInstallContents != null && trexInstallContents.Count > 0 && !isDependencyVerified)
                    {
                        isDependencyVerified = trexInstallContents.Any(content => content.IsCertified == false);
                    }

                    // Package the Trex with the values that would have been when the Trex had the contents installed
                    TrexProduct tp = new TrexProduct()
                    {
                        Id = trexViewModel.Model.Id,
                        Name = trexViewModel.Model.Name,
                        Model = trexViewModel.Model.Model,
                        Processor = trexViewModel.Model.Processor,
                        DiskDrive = trexViewModel.Model.DiskDrive,
                        ConnectionState = trexViewModel.Model.ConnectionState,
                        EnrollmentState = trexViewModel.Model.EnrollmentState,
                        ActivationState = trexViewModel.Model.ActivationState,
                        IpAddress = trexViewModel.Model.IpAddress,
                        AvailableMemoryStorage = trexViewModel.Model.AvailableMemoryStorage,
                        MaxMemoryStorage = trexViewModel.Model.MaxMemoryStorage,
                        InstalledContents = trexViewModel.Model.InstalledContents,
                        Swappables = trexViewModel.Model.Swappables,
                        EntitledContents = trexInstallContents
                    };

                    ValidationResults validationResult = _validationService.RunValidations(tp);

                    if (validationResult.HasError)
                    {
                        // The first error allocates the merged list; later ones append to it.
                        if (returnResult.HasError == false)
                        {
                            returnResult.HasError = true;
                            returnResult.InvalidResults = new List<ValidationResult>();
                        }

                        if (validationResult.InvalidResults != null && validationResult.InvalidResults.Count > 0)
                        {
                            returnResult.InvalidResults.AddRange(validationResult.InvalidResults);
                        }
                    }

                    if (validationResult.HasWarning)
                    {
                        if (returnResult.HasWarning == false)
                        {
                            returnResult.HasWarning = true;
                            returnResult.WarningResults = new List<ValidationResult>();
                        }

                        if (validationResult.WarningResults != null && validationResult.WarningResults.Count > 0)
                        {
                            returnResult.WarningResults.AddRange(validationResult.WarningResults);
                        }
                    }

                    if (returnResult.ValidResults == null)
                    {
                        returnResult.ValidResults = new List<ValidationResult>();

                        if (validationResult.ValidResults != null && validationResult.ValidResults.Count > 0)
                        {
                            returnResult.ValidResults.AddRange(validationResult.ValidResults);
                        }
                    }
                }
            }

            // HasWarning is forced on even when no validation warned, so PerformInstall asks the
            // user to confirm uncertified contents.
            if (isDependencyVerified)
            {
                if (returnResult.HasWarning == false)
                {
                    returnResult.HasWarning = true;
                    returnResult.WarningResults = new List<ValidationResult>();
                }

                List<ValidationResult> validationResultList = new List<ValidationResult>();
                ValidationResult validationResult = new ValidationResult
                {
                    IsWarning = true,
                    SuggestionMessage = MainResources.ValidateUntrustedSource
                };
                validationResultList.Add(validationResult);
                returnResult.WarningResults.AddRange(validationResultList);
            }

            return returnResult;
        }

        /// <summary>
        /// Runs one unit's install and, on success, its registration. The orchestrator task races a
        /// delay of the given timeout. A completed result marks install success, waits for a
        /// restart if needed, logs history, refreshes the platform and registers. A failed result,
        /// a timeout or a non-cancellation exception marks the unit's rows and counts it as
        /// finished. Busy flags are cleared after every branch.
        /// </summary>
        private async void OrchCallToInstall(ServiceRequestSpecifier executeInstallPayload, CancellationTokenSource cts, TimeSpan timeout, 
            TrexViewModel selectedTrex, bool needsRestart)
        {
            ServiceRequest serviceRequest = new ServiceRequest
            {
                Id = Guid.NewGuid(),
                PlatformId = executeInstallPayload.PlatformId,
                CancellationToken = cts,
                Specifier = executeInstallPayload,
                State = ServiceRequestState.New,
                ErrorOccured = false
            };

            try
            {
                // Single throws when no entry or several entries match this unit, which lands in
                // the general catch and marks the rows as Error.
                var installProgressResult = _installProgressResultList.Single(x => string.Compare(x.PlatformId, selectedTrex.Model.Id, true) == 0);
                installProgressResult.NotifyTrexInstallationState = OperationState.Started;

                // Progress<T> posts callbacks to the synchronization context captured here, or to
                // the thread pool when there is none. This is why Orchestrator_InstallProgress
                // takes _progressLock.
                Task<ServiceRequestResult> executeInstallPhase1Task = _orchestratorService.ExecuteOrchestratorAsync(executeInstallPayload, cts.Token,
                    new Progress<ServiceRequestProgressResult>(Orchestrator_InstallProgress));

                _logger.Info("Starting install...");

                // Whichever task finishes first decides the branch. Example: with a 5-minute
                // timeout, an install completing after 3 minutes takes the result branch. One
                // still running at 5 minutes takes the timeout branch.
                if (await Task.WhenAny(executeInstallPhase1Task, Task.Delay(timeout, cts.Token)) == executeInstallPhase1Task)
                {
                    // This task completed within the timeout.

                    if (executeInstallPhase1Task.Result.RequestState == ServiceRequestState.Completed)
                    {
                        // The install phase is done: the unit's install share becomes 100 while
                        // registration is still pending.
                        installProgressResult.NotifyTrexInstallationState = OperationState.Success;
                        installProgressResult.InstallCompletionPercentage = 100;

                        serviceRequest.Result = executeInstallPhase1Task.Result;
                        serviceRequest.State = ServiceRequestState.Success;

                        // The result container must be a List<IPlatform>; any other type throws
                        // and ends in the general catch.
                        List<IPlatform> platformList = (List<IPlatform>)executeInstallPhase1Task.Result.ResultContainer;

                        // Each returned platform whose Id equals a listed unit's Id exactly,
                        // including case, adds a history entry and a persisted change log.
                        foreach (var platform in platformList)
                        {
                            _logger.Info(platform.Id + " has been successfully updated.");
                            foreach (TrexViewModel tvm in TrexVMs)
                            {
                                if (tvm != null && tvm.Model.Id == platform.Id)
                                {
                                    selectedTrex.Model.History.Add(new ChangeLog
                                    {
                                        LogDateTime = DateTime.Now,
                                        PlatformId = selectedTrex.Model.Id,
                                        PlatformType = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformType.Trex,
                                        ChangeDescription = ChangeLogMapper.MapToLocalDescription("Installed contents")
                                    });

                                    UpdateChangeLogs(tvm.Model, "Installed contents");
                                }
                            }
                        }

                        // Waits, up to the stored limit, for OnPlatformConnectionChanged to
                        // release this unit's event after it drops off and comes back. WaitAny
                        // returns 0 when released and WaitHandle.WaitTimeout, 258, on timeout. On
                        // timeout the registration share becomes 100, the state Timedout and the
                        // rows Success, and the code still goes on to register.
                        if (needsRestart)
                        {
                            _logger.Info(String.Format("Restarting {0}", selectedTrex.Model.Id));

                            var installResetEvent = _installResetEventList[selectedTrex.Model.Id].Item1;
                            var timeoutValue = _installResetEventList[selectedTrex.Model.Id].Item2;
                            if (installResetEvent != null)
                            {
                                int result = WaitHandle.WaitAny(new[] { installResetEvent }, timeoutValue);
                                if (result == 258) // 258 = WAIT_TIMEOUT
                                {
                                    installProgressResult.RegisterCompletionPercentage = 100;
                                    installProgressResult.State = OperationState.Timedout;

                                    ShowPercentageCompletion();

                                    if (_progressDialogVm != null)
                                    {
                                        _progressDialogVm.SetReportItemToComplete(executeInstallPayload.ServiceRequestId.ToString(), ProgressStatus.Success);
                                    }
                                }
                            }
                        }

                        // History entry and persisted change log for the installed unit itself.
                        selectedTrex.Model.History.Add(new ChangeLog
                        {
                            LogDateTime = DateTime.Now,
                            PlatformId = selectedTrex.Model.Id,
                            PlatformType = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformType.Trex,
                            ChangeDescription = ChangeLogMapper.MapToLocalDescription("Installed contents")
                        });
                        UpdateChangeLogs(selectedTrex.Model, "Installed contents");

                        // Shows the unit as busy while its data is reloaded; the flag is cleared
                        // at the end of the method.
                        selectedTrex.DisplayBusyState(true, MainResources.PleaseWait, MainResources.TrexListPopulatingTrexInfo);

                        if (needsRestart)
                        {
                            // After a restart, waits the configured RegistrationDelayTime, read as
                            // whole seconds, before querying the unit.
                            await Task.Delay(new TimeSpan(0, 0, Convert.ToInt32(_appSettings.GetValue(AppConfigKey.RegistrationDelayTime))));
                        }

                        IPlatform installedPlatform = selectedTrex.Model;

                        // Refreshes, then reads back the platform, so InstalledContents reflects
                        // what the unit reports after the install.
                        await _platformManager.RefreshPlatformByIdAsync(installedPlatform.Id);

                        installedPlatform = _platformManager.GetPlatformById(installedPlatform.Id);

                        object[] objects = new object[2];
                        objects[0] = installedPlatform.InstalledContents;                  // Item1 - installed Contents
                        objects[1] = executeInstallPayload.ServiceRequestPayload;          // Item2 - entitled Contents

                        ServiceRequestSpecifier serviceRequestSpecifier = new ServiceRequestSpecifier()
                        {
                            ServiceRequestId = Guid.Parse(installProgressResult.ContentRegistrationId),
                            UseCaseWorkItem = "EuRegisterPlatformInstall",
                            PlatformId = SetPlatformId(selectedTrex.Model.Id),
                            ServiceRequestPayload = objects,
                            UserAccount = DordanorConnectionInfo.DORDANORUser
                        };

                        // Awaited, so the busy flags below are cleared only after registration
                        // ends.
                        await OrchCallToRegisterPlatformInstall(serviceRequestSpecifier, cts, TimeoutMath.InstallPhase2Timeout(), selectedTrex).ConfigureAwait(false);
                    }
                    else
                    {
                        // The orchestrator answered, but not with Completed. The install share is
                        // set to 100 and the state to Failed, and the registration share too on
                        // the restart path. Example: without restart, an install share of 100 and
                        // a registration share of 0 average to 50 for this unit in
                        // ShowPercentageCompletion.
                        _logger.Warn("Upgrade failed. Please retry.");

                        // Monitor.Enter with a lockTaken flag lets finally release the lock only
                        // if it was actually acquired.
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_progressLock, ref lockTaken);

                            installProgressResult.InstallCompletionPercentage = 100;
                            installProgressResult.State = OperationState.Failed;  

                            if (needsRestart)
                            {
                                installProgressResult.RegisterCompletionPercentage = 100;
                            }

                            ShowPercentageCompletion();
                        }
                        finally
                        {
                            if (lockTaken)
                                Monitor.Exit(_progressLock);
                        }

                        // A second, separate lock section for the message; the counter is
                        // decremented outside any lock.
                        bool lockTaken2 = false;
                        try
                        {
                            Monitor.Enter(_progressLock, ref lockTaken2);

                            if (_progressDialogVm != null)
                            {
                                _progressDialogVm.ShowMessage(MainResources.InstallMakeSureTrexConnectedUSB);
                            }
                        }
                        finally
                        {
                            if (lockTaken2)
                                Monitor.Exit(_progressLock);
                        }

                        SyncProgressReportAndRefresh();
                    }
                }
                else
                {
                    // Timeout branch: rows become Timeout, both shares 100 and the state Timedout.
                    // The percentage is pushed once before _hasTimedOut is set, since after that
                    // flag no further progress reaches the dialog for this run.
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_progressLock, ref lockTaken);

                        _logger.Error("Timeout occurred");

                        if (_progressDialogVm != null)
                        {
                            _progressDialogVm.SetReportItemToComplete(executeInstallPayload.ServiceRequestId.ToString(), ProgressStatus.Timeout);
                            _progressDialogVm.ShowMessage(MainResources.InstallFailedTimeout);
                        }

                        installProgressResult.InstallCompletionPercentage = 100;
                        installProgressResult.RegisterCompletionPercentage = 100;
                        installProgressResult.State = OperationState.Timedout;
                        ShowPercentageCompletion();
                        _hasTimedOut = true;
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(_progressLock);
                    }

                    SyncProgressReportAndRefresh();
                }
            }
            catch (OperationCanceledException ex)
            {
                serviceRequest.State = ServiceRequestState.Aborted;
                _logger.Exception(ex);
            }
            catch (Exception ex)
            {
                // Any other exception marks the unit's rows Error with the
                // InstallMakeSureTrexConnectedUSB message and counts the unit as finished.
                serviceRequest.State = ServiceRequestState.Success;
                serviceRequest.ErrorOccured = true;
                _logger.Exception(ex);

                bool lockTaken2 = false;
                try
                {
                    Monitor.Enter(_progressLock, ref lockTaken2);

                    if (_progressDialogVm != null)
                    {
                        _progressDialogVm.SetReportItemToComplete(executeInstallPayload.ServiceRequestId.ToString(), ProgressStatus.Error);
                        _progressDialogVm.ShowMessage(MainResources.InstallMakeSureTrexConnectedUSB);
                    }
                }
                finally
                {
                    if (lockTaken2)
                        Monitor.Exit(_progressLock);
                }

                SyncProgressReportAndRefresh();
            }
            // Runs after every branch, including both catches.
            selectedTrex.DisplayBusyState(false, MainResources.PleaseWait, MainResources.TrexListPopulatingTrexInfo);
            ApplicationInfo.Instance.IsBusy = false;
        }

        /// <summary>
        /// Registers a unit's installed contents after a successful install and finishes its
        /// progress rows. The registration call starts first, then six pacing steps push the
        /// overall percentage while it runs. Only its awaited result decides whether the unit's
        /// rows end as Success or Error. Exceptions are logged and end the method without touching
        /// the rows.
        /// </summary>
        private async Task OrchCallToRegisterPlatformInstall(ServiceRequestSpecifier requestSpecifier, CancellationTokenSource cts, TimeSpan timeout, TrexViewModel selectedTrex)
        {
            try
            {
                // Found by the registration Guid, trimmed and compared regardless of case. The
                // Started state set here lets OnExecuteRequestCompleted map the registration's
                // completion onto the install rows.
                var installProgressResult = _installProgressResultList.Single(x => string.Compare(x.ContentRegistrationId.Trim(), requestSpecifier.ServiceRequestId.ToString(), true) == 0);
                installProgressResult.ContentRegistrationState = OperationState.Started;        

                // The description is changed only while the connection info reports a logged-in
                // user.
                if (DordanorConnectionInfo.DORDANORUserIsLoggedIn)
                {
                    _logger.Info("Registering Trex updates to DORDANOR...");

                    _progressDialogVm.ProgressDescription = "Registering installed contents to DORDANOR.";
                }

                // The registration call is started here and awaited after the progress steps
                // below; its outcome decides the registration state of this unit.
                Task<ServiceRequestResult> registerTask = Task.Run(() => _orchestratorService.ExecuteOrchestratorAsync(requestSpecifier, cts.Token,
                                    new Progress<ServiceRequestProgressResult>(Orchestrator_RegisterPlatformInstallProgress)));

                // Number of report rows, one per content, captured before the rows are updated;
                // used to choose singular or plural wording below.
                int selectionProgressNum = _progressDialogVm.ReportItems.Count;

                // Releases a completion waiter as soon as registration starts, without waiting for
                // the unit counter.
                _installUninstallResetEvent.Set();

                // Six pacing steps: each adds 5 to the overall percentage and then waits ii
                // seconds. The loop therefore adds 30 points over 0+1+2+3+4+5 = 15 seconds.
                for (int ii = 0; ii <= 5; ii++)
                {
                    if (_progressDialogVm != null)
                    {
                        _progressDialogVm.PercentageCompletion = _progressDialogVm.PercentageCompletion + 5;
                    }
                    await Task.Delay(new TimeSpan(0, 0, ii)).ConfigureAwait(false);
                }

                ServiceRequestResult registerResult = await registerTask.ConfigureAwait(false);
                // Registered only when a result came back with Completed; a null result or any
                // other state counts as failed.
                bool registered = registerResult != null && registerResult.RequestState == ServiceRequestState.Completed;

                // Final shares are set under the lock. The counter decrement is queued on the UI
                // dispatcher and runs later, outside this lock.
                lock (_progressLock)
                {
                    installProgressResult.ContentRegistrationState = registered ? OperationState.Success : OperationState.Failed;
                    installProgressResult.RegisterCompletionPercentage = 100;
                    installProgressResult.InstallCompletionPercentage = 100;
                    installProgressResult.RegisterCompletionPercentage = 100;
                    Application.Current.Dispatcher.BeginInvoke(new Action(SyncProgressReportAndRefresh));            
                }

                if (_progressDialogVm != null)
                {
                    string msg = string.Empty;

                    // Example: three content rows use the plural format with 3 and 3; one row uses
                    // the singular format.
                    if (selectionProgressNum > 1)
                    {
                        msg = String.Format(MainResources.ProgressInstallCompleteMany, selectionProgressNum, _progressDialogVm.ReportItems.Count);
                    }
                    else
                    {
                        msg = String.Format(MainResources.ProgressInstallCompleteSingle, selectionProgressNum, _progressDialogVm.ReportItems.Count);
                    }

                    // Ends the dialog's per-row processing with empty texts, then shows the
                    // summary at 100 percent.
                    _progressDialogVm.EndProcessNoReportItems(string.Empty, string.Empty);
                    _progressDialogVm.ProgressStatus = msg;
                    _progressDialogVm.PercentageCompletion = 100;

                    // refresh this unit's complete notification
                    if (_progressDialogVm.ReportItems.Count > 0)
                    {
                        // All rows of a unit share its install request Guid as Id, so every
                        // content row of this unit ends as Success or Error together.
                        foreach (ProgressReportItem progressReportItem in _progressDialogVm.ReportItems)
                        {
                            if (string.Compare(progressReportItem.Id, installProgressResult.NotifyTrexInstallationId, true) == 0)
                            {
                                _progressDialogVm.SetReportItemToComplete(progressReportItem, registered ? ProgressStatus.Success : ProgressStatus.Error);
                            }
                        }
                    }
                }

                _logger.Info("Register complete..");
            }
            catch (Exception ex)
            {
                _logger.Info("Register Error..");
                _logger.Exception(ex);
            }
        }

        /// <summary>
        /// Uninstall skips validation and restart handling. It groups contents per unit, launches
        /// the dialog, and after the launch event starts one orchestrator uninstall per connected
        /// unit, each in its own task. Disconnected units have their rows marked Error. The counter
        /// is set inside the task, after the dialog exists.
        /// </summary>
        private void PerformUninstall(List<IContent> contents)
        {
            if (contents != null && contents.Count > 0)
            {
                var categorizedContentList = CategorizeContentsByTrex(contents);
                ShowProgressReportDialog(categorizedContentList);

                Task.Factory.StartNew(() =>
                {
                    _launchResetEvent.WaitOne();

                    _installUninstallProcessCount = categorizedContentList.Count;

                    foreach (var tuple in categorizedContentList)
                    {
                        TrexViewModel trexVm = tuple.Item1;
                        List<IContent> contentList = tuple.Item2;
                        Guid serviceRequestId = tuple.Item3;

                        if (IsConnected(trexVm.Model))
                        {
                            _processType = ProcessType.Uninstall;

                            // This per-unit timeout also replaces the dialog countdown, so the
                            // last connected unit's value is the one left shown.
                            TimeSpan overallTimeout = ComputeUninstallOverallTimeoutValue(contentList, false, true);

                            _progressDialogVm.ShowProcessingTime(overallTimeout);
                            _progressDialogVm.RunProcessingTimeCountDown();

                            // The uninstall payload uses the model Id as is, not the SetPlatformId
                            // form used for installs.
                            ServiceRequestSpecifier executeInstallPayload = new ServiceRequestSpecifier
                            {
                                ServiceRequestId = serviceRequestId,
                                UseCaseWorkItem = "EuDoPlatformUninstallation",
                                PlatformId = trexVm.Model.Id,
                                ServiceRequestPayload = contentList,
                                UserAccount = DordanorConnectionInfo.DORDANORUser                                

                            };

                            var task = Task.Factory.StartNew(() =>
                                OrchCallToUninstall(executeInstallPayload, overallTimeout, trexVm));

                            task.ContinueWith
                            (
                                (t) =>
                                {
                                    SyncProgressReportAndRefresh();
                                    MessageBox.Show(t.Exception.InnerException.Message);
                                },
                            CancellationToken.None,
                            TaskContinuationOptions.OnlyOnFaulted,
                            TaskScheduler.Current
                            );
                        }
                        else
                        {
                            _processType = ProcessType.Uninstall;

                            if (_progressDialogVm != null)
                            {
                                _progressDialogVm.SetReportItemToComplete(serviceRequestId.ToString(), ProgressStatus.Error);
                                _progressDialogVm.ShowMessage(MainResources.InstallMakeSureTrexConnectedUSB);
                            }

                            // The percentage is recomputed on the UI thread for the disconnected
                            // unit.
                            Application.Current.Dispatcher.BeginInvoke(new Action(ShowPercentageCompletion));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Shows the mean, over all progress results, of each result's average of install and
        /// registration shares. Example: one unit at 100 and 100 and another at 40 and 0 give 100
        /// and 20, so 60 is shown. Nothing is shown once the run has timed out. With an empty list
        /// Average throws, and the exception is only logged.
        /// </summary>
        private void ShowPercentageCompletion()
        {
            try
            {
                double averageCount;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_progressLock, ref lockTaken);

                    averageCount = _installProgressResultList.Average(x => ((x.InstallCompletionPercentage + x.RegisterCompletionPercentage) / 2));
                    if (_progressDialogVm != null && _hasTimedOut == false)
                    {
                        _progressDialogVm.PercentageCompletion = averageCount;
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_progressLock);
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }
        }

        /// <summary>
        /// Runs one unit's uninstall and races it against the timeout, as the install does. On
        /// success, each returned platform matching a listed unit by exact Id gets a history entry
        /// and change log, and its data is refreshed. A failed result marks the rows Error; a
        /// timeout or an exception marks them Timeout. Each of those three is counted as finished.
        /// </summary>
        private async void OrchCallToUninstall(ServiceRequestSpecifier executeInstallPayload, TimeSpan timeout, TrexViewModel trexViewModel)
        {
            try
            {
                // A fresh token source per call, used for the timeout delay and the orchestrator
                // call.
                CancellationTokenSource cts = new CancellationTokenSource();
                Task<ServiceRequestResult> executeInstallPhase1Task = _orchestratorService.ExecuteOrchestratorAsync(executeInstallPayload, cts.Token,
                                                                                                                     new Progress<ServiceRequestProgressResult>(Orchestrator_UninstallProgress));

                if (await Task.WhenAny(executeInstallPhase1Task, Task.Delay(timeout, cts.Token)) == executeInstallPhase1Task)
                {
                    if (executeInstallPhase1Task.Result.RequestState == ServiceRequestState.Completed)
                    {
                        List<IPlatform> platformList = (List<IPlatform>)executeInstallPhase1Task.Result.ResultContainer;
                        foreach (var platform in platformList)
                        {
                            _logger.Info(platform.Name + " has been successfully updated.");
                            foreach (TrexViewModel tvm in TrexVMs)
                            {
                                if (tvm != null && tvm.Model.Id == platform.Id)
                                {
                                    tvm.Model.History.Add(new ChangeLog
                                    {
                                        LogDateTime = DateTime.Now,
                                        PlatformId = tvm.Model.Id,
                                        PlatformType = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformType.Trex,
                                        ChangeDescription = ChangeLogMapper.MapToLocalDescription("Uninstalled contents")
                                    });

                                    UpdateChangeLogs(tvm.Model, "Uninstalled contents");
                                    
                                    // Awaited per matching unit, so units are refreshed one after
                                    // another.
                                    await _platformManager.RefreshPlatformByIdAsync(tvm.Model.Id).ConfigureAwait(false);
                                    
                                    // Refresh contents
                                    _platformManager.GetPlatformById(tvm.Model.Id);
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.Warn("Uninstall failed. Please retry.");

                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_progressLock, ref lockTaken);

                            if (_progressDialogVm != null)
                            {
                                _progressDialogVm.SetReportItemToComplete(executeInstallPayload.ServiceRequestId.ToString(), ProgressStatus.Error);
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                                Monitor.Exit(_progressLock);
                        }

                        SyncProgressReportAndRefresh();
                    }
                }
                else
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_progressLock, ref lockTaken);

                        _logger.Error("Timeout occurred");

                        if (_progressDialogVm != null)
                        {
                            _progressDialogVm.SetReportItemToComplete(executeInstallPayload.ServiceRequestId.ToString(), ProgressStatus.Timeout);
                        }
                        _hasTimedOut = true;
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(_progressLock);
                    }

                    SyncProgressReportAndRefresh();
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_progressLock, ref lockTaken);
                    if (_progressDialogVm != null)
                    {
                        _progressDialogVm.SetReportItemToComplete(executeInstallPayload.ServiceRequestId.ToString(), ProgressStatus.Timeout);
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_progressLock);
                }

                SyncProgressReportAndRefresh();
            }
        }

        /// <summary>
        /// Rebuilds every category's available and installed lists from all selected units. Given a
        /// unit, it does nothing unless that unit is selected; with no argument it always runs.
        /// Each category is cleared and styled by _allowInstallSelection, and the content handler
        /// distributes each unit's entitled and installed contents into the categories. Visibility
        /// and selection then follow what each category received.
        /// </summary>
        private void SortContentsOfRepository(TrexViewModel trex = null)
        {
            bool canSortContents = trex == null ? true : SelectedTrexes.Contains(trex);

            if (canSortContents == false)
                return;

            foreach (ContentCategoryViewModel ccvm in ContentCategories)
            {
                ccvm.ContentsViewModel.Contents.Clear();
                ccvm.InstalledContentsViewModel.Contents.Clear();

                // With install selection allowed, the list shows all headers and the category
                // button; otherwise it shows only column headers and hides the button.
                if (_allowInstallSelection)
                {
                    ccvm.ContentsViewModel.ContentHeaderVisibility = DataGridHeadersVisibility.All;
                    ccvm.ContentsViewModel.ContentCategoryButtonVisibility = Visibility.Visible;
                }
                else
                {
                    ccvm.ContentsViewModel.ContentHeaderVisibility = DataGridHeadersVisibility.Column;
                    ccvm.ContentsViewModel.ContentCategoryButtonVisibility = Visibility.Hidden;
                }
            }

            foreach (TrexViewModel tvm in SelectedTrexes)
            {
                List<IContent> contents = tvm.Model.EntitledContents;
                List<IContent> installed = tvm.Model.InstalledContents;

                // Null content lists are skipped per unit, so a unit without data adds nothing.
                if (contents != null)
                {
                    _trexVmManager.ContentHandler.SortContents(contents, ContentCategories);
                }

                if (installed != null)
                {
                    _trexVmManager.ContentHandler.SortInstalledContents(installed, ContentCategories);
                }
            }

            foreach (ContentCategoryViewModel ccvm in ContentCategories)
            {
                // A category with available contents is shown on tab 0 with all of them selected
                // and the installed list unselected. One with only installed contents is shown on
                // tab 1; one with neither is collapsed. IsSelectedAll is set on each list before
                // SelectAllContents is called on it.
                if (ccvm.ContentsViewModel.Contents.Count > 0)
                {
                    ccvm.AvailableUpdateVisibility = Visibility.Visible;
                    ccvm.CategoryVisibility = Visibility.Visible;
                    ccvm.ContentsViewModel.IsSelectedAll = true;
                    ccvm.InstalledContentsViewModel.IsSelectedAll = false;

                    ccvm.ContentsViewModel.SelectAllContents();
                    ccvm.InstalledContentsViewModel.SelectAllContents();
                    ccvm.TabIndex = 0;
                }
                else
                {
                    ccvm.AvailableUpdateVisibility = Visibility.Collapsed;

                    if (ccvm.InstalledContentsViewModel.Contents.Count == 0)
                    {
                        ccvm.CategoryVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ccvm.CategoryVisibility = Visibility.Visible;
                        ccvm.InstalledContentsViewModel.IsSelectedAll = false;
                        ccvm.InstalledContentsViewModel.SelectAllContents();
                        ccvm.TabIndex = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the unit list pane when units exist; otherwise it shows a warning message. The
        /// explicit notifications repeat those of the setters for the two pane visibilities.
        /// </summary>
        private void ShowTrexList()
        {
            if (TrexVMs != null && TrexVMs.Count > 0)
            {
                IsFilterEnabled = true;
                // The list is marked not busy only when shown; the error view below marks it busy.
                IsTrexListBusy = false;
                TrexListLoadingPaneVisibility = Visibility.Collapsed;
                TrexListPaneVisibility = Visibility.Visible;

                RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
                RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
            }
            else
            {
                DisplayViewGeneralError(MainResources.NoActivatedUnitMessage);
            }
        }

        /// <summary>
        /// Puts the view into a message state: the list is hidden, the loading pane is reused to
        /// show the message with the warning icon, and the global busy flag is cleared.
        /// </summary>
        private void DisplayViewGeneralError(string message)
        {
            ApplicationInfo.Instance.IsBusy = false;
            IsTrexListBusy = true;
            IsFilterEnabled = true;
            TrexListLoadingPaneVisibility = Visibility.Visible;
            TrexListPaneVisibility = Visibility.Collapsed;
            GenericMessagePlaceholder = message;
            GenericMessageIsBusyIconVisibility = Visibility.Collapsed;
            GenericMessageWarningIconVisibility = Visibility.Visible;

            RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
            RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
        }
        
        /// <summary>
        /// Anything other than Connected counts as not connected.
        /// </summary>
        bool IsConnected(IPlatform platform)
        {
            if (platform.ConnectionState != PlatformConnectionState.Connected)
            {
              return false;
            }
            return true;
        }

        private TimeSpan ComputeUninstallOverallTimeoutValue(List<IContent> contents, bool hasFirmware, bool isInstalling)
        {
            // Example: 4 contents give 25 × 4 = 100 seconds, plus the phase 2 timeout.
            int uninstallTime = 25 * contents.Count;
            TimeSpan overallTimeout = new TimeSpan(0, 0, 0, uninstallTime);
            overallTimeout = overallTimeout.Add(TimeoutMath.InstallPhase2Timeout());

            return overallTimeout;
        }

        /// <summary>
        /// Estimates a whole install run. For each unit, phase 1 plus restart time raises the
        /// running total to that value if the total is smaller, then one phase 2 time is added.
        /// Example: units needing 10 and 6 minutes with a 2-minute phase 2 give 0 → 10 → 12, then
        /// 12 stays above 6 → 14 minutes. Restart time is included even for units that will not
        /// restart.
        /// </summary>
        private TimeSpan ComputeInstallOverallTimeoutValue(List<Tuple<TrexViewModel, List<IContent>, Guid>> categorizedContentList)
        {
            TimeSpan installTimeDuration = new TimeSpan();

            foreach (var categorizedContent in categorizedContentList)
            {
                TrexViewModel trexVm = categorizedContent.Item1;
                List<IContent> contentList = categorizedContent.Item2;
                TimeSpan overallTimeout = TimeoutMath.InstallPhase1Timeout(contentList);

                overallTimeout = overallTimeout.Add(TimeoutMath.InstallRestartTimeout(contentList));

                if (installTimeDuration.CompareTo(overallTimeout) < 0)
                {
                    installTimeDuration = overallTimeout;
                }

                installTimeDuration = installTimeDuration.Add(TimeoutMath.InstallPhase2Timeout());
            }

            return installTimeDuration;
        }

        /// <summary>
        /// Appends one change log to the persisted settings, creating the container on first use,
        /// and saves after each entry. Any failure is only logged, so callers carry on.
        /// </summary>
        private void UpdateChangeLogs(IPlatform model, string activityDescription)
        {
            try
            {
                ChangeLog chLog = new ChangeLog
                {
                    ChangeDescription = activityDescription,
                    LogDateTime = DateTime.Now,
                    PlatformId = model.Id,
                    PlatformType = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformType.Trex
                }; 

                if (UpgradeStudio.Properties.Settings.Default.PlatformChangeLogs == null)
                {
                    UpgradeStudio.Properties.Settings.Default.PlatformChangeLogs = new TrexChangeLogs();
                    UpgradeStudio.Properties.Settings.Default.PlatformChangeLogs.ChangeLogs = new List<ChangeLog>();
                }

                UpgradeStudio.Properties.Settings.Default.PlatformChangeLogs.ChangeLogs.Add(chLog);
                UpgradeStudio.Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to  update ChangeLogs:" + ex.Message);
            }
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Builds the category view models in a fixed order of six content types. The handler wires
        /// each category's install and uninstall actions to the two callbacks below, which start
        /// PerformInstall or PerformUninstall.
        /// </summary>
        private void PopulateContentCategories()
        {
            ContentCategories.Clear();

            TrexVmContentHandler contentHandler = _trexVmManager.ContentHandler;
            var contentCategories = new List<Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content>();
            contentCategories.Add(Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Any);
            contentCategories.Add(Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.ConfigurationTemplate);
            contentCategories.Add(Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Firmware);
            contentCategories.Add(Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.License);
            contentCategories.Add(Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Swappable);
            contentCategories.Add(Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Playbook);
            ContentCategories = contentHandler.SetContentCategories(contentCategories, ContentCategory_OnProcessInstallContents, ContentCategory_OnProcessUninstallContents);
        }

        /// <summary>
        /// Must run on the UI thread. ShowDialog blocks until the notice is closed through the
        /// close action handed to NoticeTrexRestartViewModel. The progress background made visible
        /// here is collapsed when the progress dialog closes.
        /// </summary>
        private void LaunchNoticeOfTrexRestartDialog()
        {
            DialogWindow dlgWindow = new DialogWindow();
            DialogWindowViewModel dialogWindowViewModel = new DialogWindowViewModel();
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Visible);
            _noticeTrexVm = new NoticeTrexRestartViewModel(dlgWindow.Close);
            dialogWindowViewModel.Content = _noticeTrexVm;
            dialogWindowViewModel.Title = MainResources.DialogNoticeTrexRestart;
            dialogWindowViewModel.DialogHeight = 270;
            dialogWindowViewModel.DialogWidth = 340;
            dlgWindow.DataContext = dialogWindowViewModel;
            dlgWindow.Height = 270;
            dlgWindow.Width = 340;
            dlgWindow.Owner = ApplicationHandler.ParentWindow;
            dlgWindow.ShowDialog();
        }
        #endregion Public Methods

        #region Event Handlers
        /// <summary>
        /// During uninstall, each progress report replaces the overall percentage directly, unless
        /// the run has timed out.
        /// </summary>
        private void Orchestrator_UninstallProgress(ServiceRequestProgressResult progress)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_progressLock, ref lockTaken);

                if (_progressDialogVm != null && _hasTimedOut == false)
                {
                    _progressDialogVm.PercentageCompletion = progress.PercentageCompleted;
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_progressLock);
            }
        }

        /// <summary>
        /// Finds the result whose install request id matches the report, stores its install share
        /// and recomputes the overall average. ShowPercentageCompletion takes the same lock again,
        /// which Monitor allows on the same thread.
        /// </summary>
        private void Orchestrator_InstallProgress(ServiceRequestProgressResult progress)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_progressLock, ref lockTaken);

                if (_progressDialogVm != null && _hasTimedOut == false)
                {
                    InstallProgressResult x = _installProgressResultList.SingleOrDefault(r => string.Compare(r.NotifyTrexInstallationId.Trim(), progress.ServiceRequestId.ToString(), true) == 0);
                    if (x != null)
                    {
                        x.InstallCompletionPercentage = progress.PercentageCompleted;
                        ShowPercentageCompletion();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_progressLock);
            }
        }

        private void Orchestrator_RegisterPlatformInstallProgress(ServiceRequestProgressResult progress)
        {
        }

        /// <summary>
        /// Builds one report row per content, with all rows of a unit sharing its group Guid as Id.
        /// Example: unit A with two contents and unit B with one give three rows, two of them
        /// carrying A's Guid. An empty or null list opens no dialog.
        /// </summary>
        private void ShowProgressReportDialog(List<Tuple<TrexViewModel, List<IContent>, Guid>> categorizedContentList)
        {
            if (categorizedContentList != null && categorizedContentList.Count > 0)
            {
                List<ProgressReportItem> listItem = new List<ProgressReportItem>();
                
                foreach (var categorizedContent in categorizedContentList)
                {
                    List<IContent> contents = categorizedContent.Item2;
                    Guid serviceRequestId = categorizedContent.Item3;

                    foreach (var installAvailable in contents)
                    {
                        ProgressReportItem item = new ProgressReportItem
                        {
                            Id = serviceRequestId.ToString(),
                            Status = ProgressStatus.Pending,
                            Unit = installAvailable.TargetPlatform,
                            ContentType = installAvailable.ContentType.GetDescription(),
                            Name = installAvailable.Name,
                            Version = installAvailable.Version
                        };

                        listItem.Add(item);
                    }
                }

                // Queued with BeginInvoke, so this method returns before the dialog exists.
                Application.Current.Dispatcher.BeginInvoke(new Action<List<ProgressReportItem>>(LaunchProgressDialogHandler), listItem);                
            }        
        }

        /// <summary>
        /// Close callback handed to the dialog view model; tear-down is queued on the UI thread.
        /// </summary>
        private void OnProgressReportDialogClose()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(CloseDialogHandler)); 
        }

        /// <summary>
        /// Ends a run. The dialog is closed before its view model is disposed. The progress results
        /// and restart events are then cleared and the completion event reset, so the next run's
        /// Single lookups and Dictionary.Add calls start from empty collections.
        /// </summary>
        private void CloseDialogHandler()
        {
            if (_progressDialog != null)
            {
                _progressDialog.Close();
                _progressDialog = null;
            }

            if (_progressDialogVm != null)
            {
                _progressDialogVm.Dispose();
                _progressDialogVm = null;
            }

            if (_installProgressResultList != null)
            {
                _installProgressResultList.Clear();
                _installResetEventList.Clear();
                _installUninstallResetEvent.Reset();
            }

            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Collapsed);
            _hasTimedOut = false;
        }

        private void ConnectionProgressReporterHandler(ConnectionProgressResult progress)
        {
        }

        /// <summary>
        /// Runs on the UI thread. The view model requires an explicit acknowledgement at the end
        /// and does not compute the percentage itself, since this class pushes averages into it.
        /// </summary>
        private void LaunchProgressDialogHandler(List<ProgressReportItem> reportItems)
        {
            _progressDialog = new ProgressReportDialog();
            _progressDialogVm = new ProgressReportDialogViewModel(reportItems, OnProgressReportDialogClose);
            _progressDialogVm.NeedsCompletionAcknowledgement = true;
            _progressDialogVm.AutoComputePercentageCompletion = false;
            _progressDialogVm.OnCancelButtonClicked += ProgressReportDialog_OnCancel;
            _progressDialogVm.OnCompletion += ProgressReport_OnCompletion;

            _progressDialog.DataContext = _progressDialogVm;
            _progressDialog.Owner = ApplicationHandler.ParentWindow;

            // Titles and descriptions follow _isInstalling; the count in the description is the
            // number of content rows.
            if (_isInstalling)
            {
                _progressDialogVm.Title = Properties.UpgradeStudioResources.InstallingTitle;
                if (reportItems.Count > 1)
                {
                    _progressDialogVm.ProgressDescription = string.Format(Properties.UpgradeStudioResources.InstallingMany, _progressDialogVm.ReportItems.Count);
                }
                else
                {
                    _progressDialogVm.ProgressDescription = string.Format(Properties.UpgradeStudioResources.InstallingSingle, _progressDialogVm.ReportItems.Count);
                }
            }
            else
            {
                _progressDialogVm.Title = Properties.UpgradeStudioResources.UninstallingTitle;
                if (reportItems.Count > 1)
                {
                    _progressDialogVm.ProgressDescription = string.Format(Properties.UpgradeStudioResources.UninstallingMany, _progressDialogVm.ReportItems.Count);
                }
                else
                {
                    _progressDialogVm.ProgressDescription = string.Format(Properties.UpgradeStudioResources.UninstallingSingle, _progressDialogVm.ReportItems.Count);
                }
            }
            _progressDialogVm.ProgressStatus = MainResources.DoNotUnplugUnit;

            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Visible);
            // Set before Show so the waiting run task can start. Show returns at once because the
            // dialog is not modal.
            _launchResetEvent.Set();
            _progressDialog.Show();
        }

        private void OrchestratorProgressReporterHandler(ServiceRequestProgressResult obj)
        {
        }

        private void EnrollementProgressReporterHandler(FleetEnrollmentProgressResult obj)
        {
        }

        /// <summary>
        /// Cancel only explains that the operation cannot be cancelled; the running work continues.
        /// </summary>
        private void ProgressReportDialog_OnCancel()
        {
            MessageBox.Show(MainResources.MsgBoxUnableToCancelOperationTrex);
        }

        /// <summary>
        /// Runs on a worker task because finishing the dialog may wait up to a minute. Afterwards
        /// every connected unit is refreshed.
        /// </summary>
        private void ProgressReport_OnCompletion(int successCount)
        {
            Task.Factory.StartNew(() =>
            {
                SetProgressReportDialogToCompletion(successCount);
                
                this.RefreshConnectedTvm();
            });
        }

        /// <summary>
        /// Writes the final summary. Example: a successCount of 1 uses the singular install or
        /// uninstall format, and 2 or more the plural. The second value is always the total number
        /// of content rows.
        /// </summary>
        private void SetProgressReportDialogToCompletion(int successCount)
        {
            // Wait for the update finish on the last TREX selected
            // or The Time_out elapse before setting the report to complete..
            _installUninstallResetEvent.WaitOne(60000);

            // The wait above runs outside the lock so progress updates can still land meanwhile;
            // the summary is then written under the lock.
            lock (_progressLock)
            {
                if (_progressDialogVm != null)
                {
                    string successMessage;

                    if (_isInstalling)
                    {
                        if (successCount > 1)
                        {
                            successMessage = String.Format(MainResources.ProgressInstallCompleteMany,
                                                successCount, _progressDialogVm.ReportItems.Count);
                        }
                        else
                        {
                            successMessage = String.Format(MainResources.ProgressInstallCompleteSingle,
                                                successCount, _progressDialogVm.ReportItems.Count);
                        }
                    }
                    else
                    {
                        if (successCount > 1)
                        {
                            successMessage = String.Format(MainResources.ProgressUninstallCompleteMany,
                                                successCount, _progressDialogVm.ReportItems.Count);
                        }
                        else
                        {
                            successMessage = String.Format(MainResources.ProgressUninstallCompleteSingle,
                                                successCount, _progressDialogVm.ReportItems.Count);
                        }
                    }
                    
                    _progressDialogVm.ProgressDescription = string.Empty;
                    _progressDialogVm.ProgressStatus = successMessage;
                    _progressDialogVm.AcknowledgeCompletion();
                }
            }
        }

        /// <summary>
        /// Turns orchestrator completion events into row statuses. For installs, the request id is
        /// looked up against both the install and registration Guids. A finishing state (Completed,
        /// Error or Aborted) applies only while the install has succeeded and registration is
        /// Started, and then targets the install Guid, the rows' Id. Example: the registration
        /// finishing marks the unit's rows, but the install request finishing before registration
        /// starts is ignored.
        /// </summary>
        private void OrchestratorService_OnExecuteRequestCompleted(Guid servicerequestId, ServiceRequestState state)
        {
            lock (_progressLock)
            {
                if (_progressDialogVm != null && _hasTimedOut == false)
                {
                    bool canSetCompleted = true;
                    string reportId = servicerequestId.ToString();

                    if (_isInstalling)
                    {
                        InstallProgressResult x =
                        _installProgressResultList.SingleOrDefault(
                            r => string.Compare(r.NotifyTrexInstallationId.Trim(), servicerequestId.ToString(), true) == 0 ||
                            string.Compare(r.ContentRegistrationId.Trim(), servicerequestId.ToString(), true) == 0);

                        if (x != null)
                        {
                            // Any other state keeps canSetCompleted and falls to the default case
                            // below, marking the row Error.
                            if ((state == ServiceRequestState.Completed || state == ServiceRequestState.Error || state == ServiceRequestState.Aborted))
                            {
                                if (x.NotifyTrexInstallationState != OperationState.Success ||
                                    x.ContentRegistrationState != OperationState.Started)
                                    canSetCompleted = false;
                                else
                                    reportId = x.NotifyTrexInstallationId;
                            }
                        }
                    }

                    switch (state)
                    {
                        case ServiceRequestState.Completed:
                            if(canSetCompleted)
                                _progressDialogVm.SetReportItemToComplete(reportId, ProgressStatus.Success);
                            break;
                        default:
                            if(canSetCompleted)
                                _progressDialogVm.SetReportItemToComplete(reportId, ProgressStatus.Error);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the mode before the dialog is built, since the dialog wording depends on it.
        /// </summary>
        private void ContentCategory_OnProcessInstallContents(List<IContent> contents)
        {
            _isInstalling = true;
            PerformInstall(contents);
        }

        private void ContentCategory_OnProcessUninstallContents(List<IContent> contents)
        {
            _isInstalling = false;
            PerformUninstall(contents);
        }

        private string SetPlatformId(string modelId)
        {
            return modelId.ResolveToPlatformId();
        }

        /// <summary>
        /// Drives the restart handshake. A disconnected unit whose install has succeeded is
        /// flagged; when it later appears as newly connected, its restart event is set, releasing
        /// the wait in OrchCallToInstall. Example: A succeeds, drops off (flag set) and comes back
        /// (event set), then registration proceeds. Newly connected units without a progress result
        /// refresh the unit list instead.
        /// </summary>
        void OnPlatformConnectionChanged(IList<IPlatform> newlyConnectedPlatforms, IList<IPlatform> disconnectedPlatforms)
        {
            List<InstallProgressResult> pendingInstallProgressResult = new List<InstallProgressResult>();
            if (newlyConnectedPlatforms != null && newlyConnectedPlatforms.Count > 0)
            {
                foreach (IPlatform platform in newlyConnectedPlatforms)
                {
                    // Connected units are handled before disconnected ones, so a single call
                    // cannot both flag and release the same unit. This lookup matches the Id
                    // exactly, while the disconnected lookup below ignores case.
                    InstallProgressResult pendingProgressResult = _installProgressResultList.SingleOrDefault(p => p.PlatformId == platform.Id);
                    if (pendingProgressResult != null)
                    {
                        pendingInstallProgressResult.Add(pendingProgressResult);
                    }
                    else
                    {
                        ShowTrexList();
                    }          
                }
            }

            foreach (InstallProgressResult prgResult in pendingInstallProgressResult)
            {
                if (prgResult.NotifyTrexInstallationState == OperationState.Success && prgResult.HasBeenDisconnected)
                {
                    Tuple<AutoResetEvent, int> resetEventEntry;
                    if (_installResetEventList.TryGetValue(prgResult.PlatformId, out resetEventEntry))
                    {
                        resetEventEntry.Item1.Set();
                    }
                }
            }

            if (disconnectedPlatforms != null && disconnectedPlatforms.Count > 0)
            {
                foreach (IPlatform platform in disconnectedPlatforms)
                {
                    InstallProgressResult prgResult = _installProgressResultList.SingleOrDefault(r => string.Compare(r.PlatformId, platform.Id, true) == 0);
                    if (prgResult != null && prgResult.NotifyTrexInstallationState == OperationState.Success)
                    {
                        prgResult.HasBeenDisconnected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a refresh without awaiting it. A null selection throws before the call and is
        /// logged, but failures of the refresh task itself are not seen here.
        /// </summary>
        public void RefreshSelectedTvm()
        {
            try
            {
                string selectedTvmId = SelectedTrex.Model.Id;
                _platformManager.RefreshPlatformByIdAsync(selectedTvmId);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }
        }

        /// <summary>
        /// Each unit is tried separately so one failure does not stop the others; refreshes are
        /// started without awaiting.
        /// </summary>
        public void RefreshConnectedTvm()
        {
            foreach (var tvm in _trexVmManager.TrexViewModels)
            {
                try
                {
                    if (tvm.Model.ConnectionState == PlatformConnectionState.Connected)
                    {
                        string connectedTvmId = tvm.Model.Id;
                        _platformManager.RefreshPlatformByIdAsync(connectedTvmId);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Exception(ex);
                }
            }
        }

        public async void RefreshView()
        {
        }
        #endregion Event Handlers

        #region Private Enumerations

        /// <summary>
        /// Unknown marks that no counted run is active.
        /// </summary>
        enum ProcessType
        {
            Unknown,
            Install,
            Uninstall
        }

        #endregion Private Enumerations

        #region ViewModel Methods
        /// <summary>
        /// Names passed to change notifications; they must equal the property names for bindings to
        /// update.
        /// </summary>
        public const string TrexVMsPropertyName = "TrexVMs";
        public const string ContentCategoriesPropertyName = "ContentCategories";
        public const string TrexListLoadingPaneVisibilityPropertyName = "TrexListLoadingPaneVisibility";
        public const string GenericMessagePlaceholderPropertyName = "GenericMessagePlaceholder";
        public const string ContentMessagePlaceholderPropertyName = "ContentMessagePlaceholder";
        public const string GenericMessageIsBusyIconVisibilityPropertyName = "GenericMessageIsBusyIconVisibility";
        public const string GenericMessageWarningIconVisibilityPropertyName = "GenericMessageWarningIconVisibility";
        public const string TrexListPaneVisibilityPropertyName = "TrexListPaneVisibility";
        public const string ContentPaneVisibilityPropertyName = "ContentPaneVisibility";
        public const string ContentPaneMessageVisibilityPropertyName = "ContentPaneMessageVisibility";
        public const string ContentFormHeaderPropertyName = "ContentFormHeader";
        public const string SelectedTrexPropertyName = "SelectedTrex";
        public const string SelectedTrexesPropertyName = "SelectedTrexes";
        public const string IsFilterEnabledName = "IsFilterEnabled";
        public const string SelectedTypePropertyName = "SelectedType";

        public const string AvailableUpdatesNotificationVisibilityPropertyName = "AvailableUpdatesNotificationVisibility";
        /// <summary>
        /// Backing fields for properties declared earlier in the class.
        /// </summary>
        private Visibility _trexListLoadingPaneVisibility;
        private Visibility _trexListPaneVisibility;
        private Visibility _contentPaneMessageVisibility;
        private ObservableCollection<TrexViewModel> _trexVMs;
        private TrexViewModel _selectedTrexViewModel;

        private Visibility _availableUpdatesNotificationVisibility;
        public Visibility AvailableUpdatesNotificationVisibility
        {
            get
            {
                return _availableUpdatesNotificationVisibility;
            }
            set
            {
                if (_availableUpdatesNotificationVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(AvailableUpdatesNotificationVisibilityPropertyName);
                _availableUpdatesNotificationVisibility = value;
                RaisePropertyChanged(AvailableUpdatesNotificationVisibilityPropertyName);
            }
        }

        public const string AvailableUpdatesTotalCountPropertyName = "AvailableUpdatesTotalCount";

        private int _availUpdateTotal;
        public int AvailableUpdatesTotalCount
        {
            get
            {
                return _availUpdateTotal;
            }
            set
            {
                if (_availUpdateTotal == value)
                {
                    return;
                }

                RaisePropertyChanging(AvailableUpdatesTotalCountPropertyName);
                _availUpdateTotal = value;
                RaisePropertyChanged(AvailableUpdatesTotalCountPropertyName);
            }
        }

        public const string HasUnactivatedPropertyName = "HasUnactivated";

        private bool _hasUnactivated = false;
        public bool HasUnactivated
        {
            get
            {
                return _hasUnactivated;
            }
            set
            {
                if (_hasUnactivated == value)
                {
                    return;
                }

                RaisePropertyChanging(HasUnactivatedPropertyName);
                _hasUnactivated = value;
                RaisePropertyChanged(HasUnactivatedPropertyName);
            }
        }

        public const string FirstTrexIsLoadedPropertyName = "FirstTrexIsLoaded";

        private bool _firstTrexIsLoaded = false;
        public bool FirstTrexIsLoaded
        {
            get
            {
                return _firstTrexIsLoaded;
            }
            set
            {
                if (_firstTrexIsLoaded == value)
                {
                    return;
                }

                RaisePropertyChanging(FirstTrexIsLoadedPropertyName);
                _firstTrexIsLoaded = value;
                RaisePropertyChanged(FirstTrexIsLoadedPropertyName);
            }
        }

        public const string IsActivateAllEnabledPropertyName = "IsActivateAllEnabled";

        private bool _isActivateAllEnabled = false;
        public bool IsActivateAllEnabled
        {
            get
            {
                return _isActivateAllEnabled;
            }
            set
            {
                if (_isActivateAllEnabled == value)
                {
                    return;
                }

                RaisePropertyChanging(IsActivateAllEnabledPropertyName);
                _isActivateAllEnabled = value;
                RaisePropertyChanged(IsActivateAllEnabledPropertyName);
            }
        }

        public const string IsTrexListBusyPropertyName = "IsTrexListBusy";

        private bool _isTrexListBusy = false;
        public bool IsTrexListBusy
        {
            get
            {
                return _isTrexListBusy;
            }
            set
            {
                if (_isTrexListBusy == value)
                {
                    return;
                }

                RaisePropertyChanging(IsTrexListBusyPropertyName);
                _isTrexListBusy = value;
                RaisePropertyChanged(IsTrexListBusyPropertyName);
            }
        }

        public const string BusyTrexCountPropertyName = "BusyTrexCount";

        private int _busyTrexCount;
        public int BusyTrexCount
        {
            get
            {
                return _busyTrexCount;
            }
            set
            {
                if (_busyTrexCount == value)
                {
                    return;
                }

                RaisePropertyChanging(BusyTrexCountPropertyName);
                _busyTrexCount = value;
                RaisePropertyChanged(BusyTrexCountPropertyName);
            }
        }

        public const string ActivationPaneMessageVisibilityPropertyName = "ActivationPaneMessageVisibility";

        private Visibility _activationPaneMessageVisibility;
        public Visibility ActivationPaneMessageVisibility
        {
            get
            {
                return _activationPaneMessageVisibility;
            }
            set
            {
                if (_activationPaneMessageVisibility == value)
                {
                    return;
                }

                // Only the changed notification is raised for this property.
                _activationPaneMessageVisibility = value;
                RaisePropertyChanged(ActivationPaneMessageVisibilityPropertyName);
            }
        }
        #endregion
    }
}
