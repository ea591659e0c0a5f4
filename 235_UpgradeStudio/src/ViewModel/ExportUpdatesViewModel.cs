/*
 * Backs the export view: it asks the orchestrator service for the local content repository, sorts
 * the returned items into a fixed set of content categories, and exports the chosen items to a
 * folder the user picks. An export first blocks on a folder dialog that runs on its own STA
 * thread. It then posts a modal progress dialog to the dispatcher, while a background task waits
 * on a manual-reset event that the dialog launcher sets just before showing it. The task checks
 * disk space and source files, runs the export request, and then removes the exported
 * registrations and updates from the platform and content managers. Progress and completion
 * callbacks write to the shared progress dialog view model, and closing that dialog resets the
 * event and navigates back.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.CustomUserControls;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Common.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms;
using CustomUserControls;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.Extensions;
using UpgradeStudio.Properties;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Application = System.Windows.Application;
using System.Runtime.CompilerServices;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc snippet</strong> to add ViewModel properties and
    /// commands to this class.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class ExportUpdatesViewModel : ViewModelBase
    {
        #region Private Readonly Variables
        /// <summary>
        /// Defines the containers with their lists of updates that are to be displayed for user export.
        /// </summary>
        public const string ContentCategoriesPropertyName = "ContentCategories";
        /// <summary>
        /// Property names passed to the change notifications, so bindings on the view pick up each
        /// setter's update.
        /// </summary>
        public const string LoadingPaneVisibilityPropertyName = "LoadingPaneVisibility";
        public const string GenericMessagePlaceholderPropertyName = "GenericMessagePlaceholder";
        public const string GenericMessageIsBusyIconVisibilityPropertyName = "GenericMessageIsBusyIconVisibility";
        public const string GenericMessageWarningIconVisibilityPropertyName = "GenericMessageWarningIconVisibility";
        public const string ContentPanelVisibilityPropertyName = "ContentPanelVisibility";
        /// <summary>
        /// Serialises writes of percentage and completion state to the progress dialog view model,
        /// because export progress reports and the orchestrator's completion event can run on
        /// worker threads as well as the UI thread.
        /// </summary>
        private object _progressLock = new object();
        private static object _lock = new object();
        #endregion

        #region Private Variables
        /// <summary>
        /// Runs the named use-case requests (repository check and export) and raises the
        /// request-completed event that the constructor subscribes to.
        /// </summary>
        private IOrchestratorService _orchestratorService;
        /// <summary>
        /// Reference to the logger object. At present logs are dumped to the file system via a mock class.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Indicates if the user has decided to proceed with the export.
        /// It is assigned the value in the CB of the folderBrowserDialog object of the GetTargetPath() method.
        /// </summary>
        private bool _continueExport;
        /// <summary>
        /// The target export path.
        /// </summary>
        private string _targetExportPathString = String.Empty;
        private List<IPlatform> _platforms;
        /// <summary>
        /// Starts empty and is replaced in the constructor by the list the content handler builds
        /// for each content type.
        /// </summary>
        private List<ContentCategoryViewModel> _contentCategories = new List<ContentCategoryViewModel>();

        protected bool HasExported;
        private string _genericMessagePlaceholder = String.Empty;
        private Visibility _genericMessageIsBusyIconVisibility = Visibility.Collapsed;
        private Visibility _genericMessageWarningIconVisibility = Visibility.Collapsed;
        /// <summary>
        /// Set after a non-empty export refreshes the lists, and cleared again whenever navigation
        /// goes back to a previous page.
        /// </summary>
        private bool _successfullExport = false;
        /// <summary>
        /// Manual-reset gate between the UI thread and the export task. It is set when the dialog
        /// launches and stays set until CloseDialog resets it, so the next export waits again for
        /// its own dialog.
        /// </summary>
        private ManualResetEvent _launchProgressDialogWaitHandle;
        private Visibility _contentPanelVisibility = Visibility.Collapsed;
        /// <summary>
        /// Starts as Visible, because that is the zero value of the Visibility enum, so the loading
        /// pane shows until content or an error is displayed.
        /// </summary>
        private Visibility _loadingPaneVisibility;
        /// <summary>
        /// The progress dialog control.
        /// </summary>
        private ProgressReportDialog _progressDialog;
        /// <summary>
        /// Instance of the progress dialog's viewmodel.
        /// </summary>
        private ProgressReportDialogViewModel _progressDialogVm;
        #endregion

        #region Private Properties
        private IPlatformManager _platformManager;
        private IContentManager _contentManager;
        private IPlatformSupportService _scService;
        /// <summary>
        /// Supplies the content handler that builds and fills the categories, and the list of view
        /// models refreshed after an export; an empty list sends navigation to the landing page.
        /// </summary>
        private ITrexVmListManager _trexVmManager;
        private INavigationManager _navigationManager;
        #endregion

        #region Public Properties
        /// <summary>
        /// These are the containers and their associated update lists 
        /// that will be displayed to the user.
        /// </summary>
        public List<ContentCategoryViewModel> ContentCategories
        {
            get
            {
                return this._contentCategories;
            }
            set
            {
                // Compares by reference, so assigning the same list instance raises nothing, and
                // neither do items added to or removed from the current list.
                if (_contentCategories == value)
                {
                    return;
                }
                RaisePropertyChanging(ContentCategoriesPropertyName);
                _contentCategories = value;
                RaisePropertyChanged(ContentCategoriesPropertyName);
            }
        }
        /// <summary>
        /// Controls visibility of the generic message and the 
        /// animated "is busy" icon.
        /// </summary>
        public Visibility LoadingPaneVisibility
        {
            get
            {
                return _loadingPaneVisibility;
            }
            set
            {
                // The same early return appears in every setter below, so assigning an unchanged
                // value fires no change events.
                if (_loadingPaneVisibility == value)
                {
                    return;
                }
                RaisePropertyChanging(LoadingPaneVisibilityPropertyName);
                _loadingPaneVisibility = value;
                RaisePropertyChanged(LoadingPaneVisibilityPropertyName);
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
                // String equality here compares by value, so re-assigning an equal message raises
                // no notification.
                if (_genericMessagePlaceholder == value)
                {
                    return;
                }
                RaisePropertyChanging(GenericMessagePlaceholderPropertyName);
                _genericMessagePlaceholder = value;
                RaisePropertyChanged(GenericMessagePlaceholderPropertyName);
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
        public Visibility ContentPanelVisibility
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
        /// Runs the parameterless ExportAllContents, which gathers items from every category whose
        /// busy icon is not visible and exports them as one request.
        /// </summary>
        public RelayCommand ExportAllCommand { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ExportUpdatesViewModel(IOrchestratorService orchestratorService, IContentManager contentManager, IPlatformManager platformManager,
                                ITrexVmListManager trexVmManager, INavigationManager navigationManager)
        {
            _platformManager = platformManager;
            _contentManager = contentManager;
            _orchestratorService = orchestratorService;
            _trexVmManager = trexVmManager;
            _navigationManager = navigationManager;

            // Each instance creates its own logger tagged with this type.
            _logger = new Log4NetLogging(typeof(ExportUpdatesViewModel));

            ExportAllCommand = new RelayCommand(ExportAllContents);

           // The handler marks progress report items complete or failed by request id, and does
           // nothing while no progress dialog is open.
           _orchestratorService.OnExecuteRequestCompleted += OrchestratorService_OnExecuteRequestCompleted;

            // Builds the categories and wires their callbacks, which must exist before the view
            // binds to ContentCategories.
            PopulateContentCategories();

            // Created unsignalled, so the first export task blocks until LaunchProgressDialog
            // signals it.
            _launchProgressDialogWaitHandle = new ManualResetEvent(false);
        }

        #endregion

        #region  Public Methods

        /// <summary>
        /// Starts loading on a thread-pool thread and returns without waiting for it; results and
        /// errors reach the view only through the visibility and message properties.
        /// </summary>
        public async Task Refresh()
        {
            _logger.Info("Export Refresh");

            Task.Run(() => PopulateContentRepository());
        }

        /// <summary>
        /// Shows the busy state, requests the local repository with the "EuCheckLocalRepo" use case
        /// and no payload, and then either displays the sorted contents or a no-contents message.
        /// </summary>
        async Task PopulateContentRepository()
        {
            _logger.Info("Export PopulateContentRepository");

            DisplayViewIsBusyState(MainResources.LoadingContents);

            try
            {
                var contentRepository = new List<IContent>();

                // Only used in the error log line below.
                var fqdn = Names.GetFQDN();

                try
                {
                    CancellationTokenSource cts = new CancellationTokenSource();

                    ServiceRequestSpecifier srequestSpecification = new ServiceRequestSpecifier()
                    {
                        ServiceRequestId = Guid.NewGuid(),
                        PlatformId = string.Empty,
                        UseCaseWorkItem = "EuCheckLocalRepo"
                    };


                    // ConfigureAwait(false) lets the rest of the method continue on a thread-pool
                    // thread, which is why sorting into bound collections is posted to the
                    // dispatcher further down.
                    var result = await
                        _orchestratorService.ExecuteOrchestratorAsync(srequestSpecification,
                        cts.Token, new Progress<ServiceRequestProgressResult>(ServiceRequestProgressReporterCallback)).ConfigureAwait(false);

                    // Only a Completed request contributes items; any other state leaves the list
                    // empty and leads to the no-contents message.
                    if (result.RequestState == ServiceRequestState.Completed)
                    {
                        // A direct cast, so a result of another type throws InvalidCastException,
                        // which the inner catch logs, leaving the repository empty.
                        var rskResult = (List<IContent>)result.ResultContainer;

                        if (rskResult != null)
                        {
                            contentRepository.AddRange(rskResult);

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Request failures are logged and then handled as an empty repository, so the
                    // user sees the no-contents message rather than the failure text.
                    _logger.Exception(ex);
                    _logger.Info(string.Format("Error Export get PC Content:{0}-{1}", fqdn, contentRepository.Count));
                }

                if (contentRepository.Any())
                {
                    // InvokeAsync does not wait, so DisplayContentPanel can run before the
                    // categories are filled.
                    Application.Current.Dispatcher.InvokeAsync(async () => { SortContentsOfRepository(contentRepository); });
                    DisplayContentPanel();
                }
                else
                {
                    // Clears the busy flag and shows the message with the warning icon instead of
                    // the busy icon.
                    DisplayViewGeneralError(MainResources.ExportNoContentsFound);
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                // Failures outside the request reuse the busy display, so the failure text appears
                // beside the busy icon and IsBusy stays true.
                DisplayViewIsBusyState(MainResources.OperationFailed);
            }
        }

        /// <summary>
        /// Empties every category, lets the content handler distribute the repository into them,
        /// then shows and pre-selects each non-empty category and hides the empty ones. For
        /// example, if the handler puts 3 items into one category and none into the others, only
        /// that category is shown, with all 3 selected.
        /// </summary>
        private void SortContentsOfRepository(List<IContent> contentRepository)
        {
            foreach (ContentCategoryViewModel contentCategory in ContentCategories)
            {
                // Cleared first so that a repeated refresh does not add the same items twice.
                contentCategory.ContentsViewModel.Contents.Clear();
                contentCategory.ContentsViewModel.ContentHeaderVisibility = DataGridHeadersVisibility.All;
                contentCategory.ContentsViewModel.ContentCategoryButtonVisibility = Visibility.Visible;
            }

            _trexVmManager.ContentHandler.SortContents(contentRepository, ContentCategories);

            foreach (var category in ContentCategories)
            {
                if (category.ContentsViewModel.Contents.Count > 0)
                {
                    category.AvailableUpdateVisibility = Visibility.Visible;
                    category.ContentsViewModel.IsSelectedAll = true;
                    category.ContentsViewModel.SelectAllContents();
                }
                else
                {
                    category.AvailableUpdateVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Exports a single category; reached through the export-started callback that each
        /// category view model receives.
        /// </summary>
        private void ExportAllContents(ContentCategoryViewModel contentCategoryVm)
        {
            // ContentList is read only after GetContents runs, the same order the all-categories
            // path uses.
            contentCategoryVm.GetContents();
            List<IContent> contents = contentCategoryVm.ContentList;

            ExportContents(contents);
        }

        private void ExportAllContents()
        {
            // May return null, which ExportContents treats as nothing to export.
            List<IContent> contents = GetContents();
            ExportContents(contents);
        }

        /// <summary>
        /// Export contents.
        /// </summary>
        private void ExportContents(List<IContent> contents)
        {
            // Cleared at the start of every export attempt, including one the user cancels in the
            // folder dialog.
            HasExported = false;
            // Blocks the caller until the folder dialog closes; a cancelled dialog leaves the
            // target path empty, which skips the whole export below.
            GetTargetPath();
            if (!string.IsNullOrWhiteSpace(_targetExportPathString) && contents != null && contents.Count > 0)
            {
                // The same id is given to the service request and to every report item, and the
                // completion handlers look items up by it.
                var guid = Guid.NewGuid();
                var progressReport = CreateReportItems(guid, contents);

                if (progressReport != null && progressReport.Count > 0)
                {
                    // Posted rather than invoked, because LaunchProgressDialog ends in a modal
                    // ShowDialog that would otherwise block this method until the dialog closed.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() => { LaunchProgressDialog(progressReport); }));
                }

                // task is not done, but, let it run and block on the wait handle
                // in the thread it is running in.
                // This wait check ensures that the progress dialog is displayed when the
                // progress report is delivered

                // Call the IPS service to export contents to the target path
                CancellationTokenSource cts = new CancellationTokenSource();

                // The payload carries the target path, which ends in a backslash from
                // GetTargetPath, and the content list as an object array, in that order.
                ServiceRequestSpecifier payload = new ServiceRequestSpecifier()
                {
                    ServiceRequestId = guid,
                    PlatformId = string.Empty,
                    UseCaseWorkItem = "EuExportContents",
                    UserAccount = DordanorConnectionInfo.DORDANORUser,
                    ServiceRequestPayload = new object[] { _targetExportPathString, contents }
                };

                try
                {
                    _logger.Info(string.Format("Exporting {0} to {1}", contents.Count, _targetExportPathString));
                    // Runs validation and the export off the UI thread, because
                    // LaunchProgressDialog blocks the dispatcher in ShowDialog. Exceptions inside
                    // this async lambda fault the unwrapped task, whose continuation logs them and
                    // marks the item failed; the catch below only sees failures while the task is
                    // being started.
                    Task.Factory.StartNew(async () =>
                    {
                        // Blocks a thread-pool thread until the dialog launcher has assigned
                        // _progressDialogVm, so the writes below go to the new dialog's view
                        // model.
                        _launchProgressDialogWaitHandle.WaitOne();
                        // Disk space is checked before file existence, and only a Success result
                        // runs the export request.
                        var exportStatus = Validate(contents, _targetExportPathString);
                        if (exportStatus == ExportStatus.Success)
                        {
                            // The Progress object is created on a thread-pool thread with no
                            // synchronization context, so ExportProgressChanged runs on pool
                            // threads, which is why it takes the progress lock.
                            await _orchestratorService.ExecuteOrchestratorAsync(payload, cts.Token,
                            new Progress<ServiceRequestProgressResult>(ExportProgressChanged));

                            if (_progressDialogVm != null)
                            {
                                // Fixed milestones: 90% before the list refresh and 100% after it,
                                // overriding the percentages reported by the service.
                                _progressDialogVm.PercentageCompletion = 90;
                                _progressDialogVm.ProgressDescription = "Updating Trex list...";
                            }

                            // Not awaited, so the 100% step below can be written before the list
                            // refresh finishes.
                            RefreshTvmListAfterExport(contents).ConfigureAwait(false);

                            if (_progressDialogVm != null)
                            {
                                _progressDialogVm.PercentageCompletion = 100;
                                _progressDialogVm.ShowPercentageCompletion();
                                _progressDialogVm.ProgressDescription = string.Empty;
                            }
                        }
                        else
                        {
                            // Marks the request's items as failed. Only the disk-space result gets
                            // a specific description; a missing file is only logged.
                            _progressDialogVm.SetReportItemToComplete(guid.ToString(), ProgressStatus.Failed);
                            if (exportStatus == ExportStatus.NotEnoughDiskSpace)
                            {
                                _progressDialogVm.ProgressDescription = string.Format(MainResources.NotEnoughDiskSpace, _targetExportPathString);
                            }

                            _logger.Info(exportStatus.ToString());
                        }
                    }).Unwrap().ContinueWith(t =>
                    {
                        // Unwrap makes this continuation track the inner task, so faults raised
                        // after the lambda's first await arrive here as an AggregateException in
                        // t.Exception.
                        _logger.Exception(t.Exception);
                        if (_progressDialogVm != null)
                        {
                            _progressDialogVm.SetReportItemToComplete(guid.ToString(), ProgressStatus.Failed);
                        }
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    if (_progressDialogVm != null)
                    {
                        _progressDialogVm.SetReportItemToComplete(guid.ToString(), ProgressStatus.Failed);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the exported items by type. NotApplicable items are treated as registrations,
        /// whose platforms are removed after a fresh view list is loaded. The rest are updates:
        /// they are removed from the content manager, and each platform's entitled list is then
        /// rebuilt from what remains.
        /// </summary>
        private async Task RefreshTvmListAfterExport(List<IContent> removedContents)
        {
            try
            {
                var removedRegistrations = removedContents.Where(c => c.ContentType == Content.NotApplicable).ToList();
                var removedUpdates = removedContents.Where(c => c.ContentType != Content.NotApplicable).ToList();

                // Clears the global busy flag before the refresh work starts.
                ApplicationInfo.Instance.IsBusy = false;

                try
                {
                    if (removedRegistrations.Count > 0)
                    {
                        // The fresh view list is loaded before the platforms are removed.
                        await _trexVmManager.GetFreshTrexViewList().ConfigureAwait(false);

                        // remove exported platforms with empty RF folder
                        var updatedContents = removedRegistrations.Select(p => p.Id).ToList();
                        if (updatedContents != null)
                        {
                            _platformManager.RemovePlatforms(updatedContents);
                        }
                    }
                }
                catch (Exception)
                {
                    // Registration failures are only logged, so removal of updates below still
                    // runs.
                    _logger.Error("Error removing rfs.");
                }

                if (removedUpdates != null && removedUpdates.Count > 0)
                {
                    // remove exported contents from platform contents lits.
                    _contentManager.RemoveContents(removedUpdates);
                    // Reads the remaining contents after removal, so each platform's list below is
                    // built from what is left.
                    var contents = _contentManager.GetContents();
                    var updatedPlatforms = _platformManager.GetPlatforms();
                    // Each platform's list is replaced by the remaining updates whose resolved
                    // target platform equals the platform's resolved id; registrations are left
                    // out. Both sides go through ResolveToPlatformId, so differently written ids
                    // of the same platform still match.
                    foreach (var p in updatedPlatforms)
                    {
                        try
                        {
                            // keep only the remaining updates of the platform
                            var updates = contents.Where(t => IpsDataResolver.ResolveToPlatformId(t.TargetPlatform) == IpsDataResolver.ResolveToPlatformId(p.Id) && t.ContentType != Content.NotApplicable).ToList();
                            p.EntitledContents.Clear();
                            p.EntitledContents = updates;

                            // SingleOrDefault throws if two view models share an id; the
                            // per-platform catch logs that and moves on to the next platform.
                            var tvm = _trexVmManager.TrexViewModels.SingleOrDefault(t => t.Model.Id == p.Id);
                            if (tvm != null)
                            {
                                tvm.UpdateTrexViewModelDetails(p);
                                // Takes the matching view model out of its busy display once its
                                // details are updated.
                                tvm.DisplayBusyState(false);
                            }
                        }
                        catch (Exception)
                        {
                            _logger.Error("Error removing contents.");
                        }
                    }
                }

                // Set for any non-empty input, even if steps above failed and were only logged.
                if (removedContents.Count > 0)
                {
                    _successfullExport = true;
                }
            }
            catch (Exception ex)
            {
                // Outer failures are logged by message only, so the export task itself does not
                // fault from here.
                _logger.Info(ex.Message);
            }
        }

        /// <summary>
        /// Copies the percentage reported by the service into the dialog; it does nothing once the
        /// dialog has closed and its view model is null.
        /// </summary>
        private void ExportProgressChanged(ServiceRequestProgressResult progress)
        {
            lock (_progressLock)
            {
                if (_progressDialogVm != null)
                {
                    _progressDialogVm.PercentageCompletion = progress.PercentageCompleted;

                    _progressDialogVm.ShowPercentageCompletion();
                }
            }
        }

        /// <summary>
        /// Collects items from every category whose busy icon is not visible. It returns null only
        /// when ContentCategories is empty. For example, with 7 categories of which 2 are busy, the
        /// other 5 contribute their lists.
        /// </summary>
        private List<IContent> GetContents()
        {
            List<IContent> contents = null;

            var selectedContentCategories = ContentCategories.Where(x => x.IsBusyIconVisibility != Visibility.Visible).ToList();
            if (selectedContentCategories != null && selectedContentCategories.Count > 0)
            {
                contents = new List<IContent>();
                foreach (ContentCategoryViewModel contentCategoryVm in selectedContentCategories)
                { 
                    if (contentCategoryVm != null)
                    {
                        contentCategoryVm.GetContents();
                        contents.AddRange(contentCategoryVm.ContentList);
                    }
                }
            }
            return contents;
        }

        /// <summary>
        /// Builds one in-progress report row per item, each carrying the shared request id. It
        /// returns null for null or empty input, which ExportContents never passes here.
        /// </summary>
        private List<ProgressReportItem> CreateReportItems(Guid serviceRequestId, List<IContent> contents)
        {
            List<ProgressReportItem> items = null;

            if (contents != null && contents.Count > 0)
            {
                items = new List<ProgressReportItem>();
                ProgressReportItem item;
                foreach (IContent c in contents)
                {
                    item = new ProgressReportItem();
                    item.Id =  serviceRequestId.ToString();
                    item.Status = ProgressStatus.InProgress;
                    item.Unit = c.TargetPlatform;
                    // The row shows the descriptive text of the content type enum, not its member
                    // name.
                    item.ContentType = Velledex.InPlant.Application.Fred.Common.Helpers.EnumDescriptor.GetDescription(c.ContentType);
                    item.Name = c.Name;
                    item.Version = c.Version;
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Opens the OS folder dialog browser to get the complete 
        /// path where USB's are to be exported.
        /// </summary>
        private void GetTargetPath()
        {
            // Wrapped in a dispatcher invoke because the application windows must be read on the UI thread
            string userInPath = string.Empty;
            // Starts as a plain object; if no window is active, the cast at ShowDialog yields null
            // and the dialog opens with a null owner.
            object winHwnd = new object();
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                var winColl = Application.Current.Windows;
                foreach (Window win in winColl)
                {
                    // If more than one window reports IsActive, the last one in the collection
                    // becomes the owner.
                    if (win.IsActive)
                    {
                        winHwnd = win.GetIWin32Window();                                               
                    }
                }                                                    
            }));

            // FolderBrowserDialog needs an STA thread, so it runs on a new thread set to STA
            // before Start, and Join keeps the caller blocked until the user closes it.
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                FolderBrowserDialog exportPathDialog = new FolderBrowserDialog
                {
                    Description = MainResources.FolderDialogSelectTargetMedia,
                    RootFolder = Environment.SpecialFolder.MyComputer,
                };

                var dialogResult = exportPathDialog.ShowDialog(winHwnd as IWin32Window);

                // Only OK sets the path, and a backslash is appended; for example, choosing
                // D:\Exports gives the target path D:\Exports\ (with the trailing backslash).
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    _continueExport = true;
                    // Derive the full string path after validating the given part of the root
                    userInPath = exportPathDialog.SelectedPath + @"\";                                    
                }
            });
            
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            
            // Wait for the Dialog to return the user input path
            t.Join();

            // A cancelled dialog stores an empty string here, replacing any path from an earlier
            // export.
            _targetExportPathString = userInPath;
            
        }

        /// <summary>
        /// Clears the busy flag and swaps the loading pane for the content panel; the message text
        /// is left as it was.
        /// </summary>
        private void DisplayContentPanel()
        {
            ApplicationInfo.Instance.IsBusy = false;
            LoadingPaneVisibility = Visibility.Collapsed;
            ContentPanelVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets the busy flag and shows the loading pane with the message and the busy icon,
        /// leaving the content panel's visibility unchanged.
        /// </summary>
        private void DisplayViewIsBusyState(string message)
        {
            ApplicationInfo.Instance.IsBusy = true;
            LoadingPaneVisibility = Visibility.Visible;
            GenericMessagePlaceholder = message;
            GenericMessageIsBusyIconVisibility = Visibility.Visible;
            GenericMessageWarningIconVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clears the busy flag, hides the content panel and shows the message with the warning
        /// icon.
        /// </summary>
        private void DisplayViewGeneralError(string message)
        {
            ApplicationInfo.Instance.IsBusy = false;
            LoadingPaneVisibility = Visibility.Visible;
            ContentPanelVisibility = Visibility.Collapsed;
            GenericMessagePlaceholder = message;
            GenericMessageIsBusyIconVisibility = Visibility.Collapsed;
            GenericMessageWarningIconVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Replaces the category list with the one the content handler builds for seven content
        /// types in this fixed order, wiring each category to this class's export-start, percentage
        /// and completion handlers.
        /// </summary>
        private void PopulateContentCategories()
        {
            ContentCategories.Clear();

            var trexVmContentHandler = _trexVmManager.ContentHandler;

            List<Content> contentCategories = new List<Content>();
            contentCategories.Add(Content.NotApplicable);
            contentCategories.Add(Content.ControllerPsm);
            contentCategories.Add(Content.InstallationFile);
            contentCategories.Add(Content.UtilityFactoryStandard);
            contentCategories.Add(Content.UtilityPackageInstaller);
            contentCategories.Add(Content.UtilityAssembly);
            contentCategories.Add(Content.ControllerFirmware);

            ContentCategories = trexVmContentHandler.SetContentCategories(contentCategories,
                                            ContentCategory_OnExportStarted,
                                            ContentCategory_OnPercentageChanged,
                                            ContentCategory_OnOperationCompleted);
        }

        
        /// <summary>
        /// Sets the dialog to 100%, marks the items with this id completed for a Completed state
        /// and failed for any other state; nothing happens while no dialog is open.
        /// </summary>
        private void ContentCategory_OnOperationCompleted(Guid guid, ServiceRequestState state)
        {
            if (_progressDialogVm != null)
            {
                _progressDialogVm.PercentageCompletion = 100;

                switch (state)
                {
                    case ServiceRequestState.Completed:
                        _progressDialogVm.SetReportItemToComplete(guid.ToString(), ProgressStatus.Completed);
                        break;
                    default:
                        _progressDialogVm.SetReportItemToComplete(guid.ToString(), ProgressStatus.Failed);
                        break;
                }
            }
        }

        /// <summary>
        /// Category percentage reports share the lock with the export progress handler, so the two
        /// do not interleave their writes to the dialog.
        /// </summary>
        private void ContentCategory_OnPercentageChanged(double percentCompletion)
        {
            lock (_progressLock)
            {
                if (_progressDialogVm != null)
                {
                    _progressDialogVm.PercentageCompletion = percentCompletion;
                    _progressDialogVm.ShowPercentageCompletion();
                }
            }
        }

        /// <summary>
        /// Displays the progress dialog for export
        /// </summary>
        private void LaunchProgressDialog(List<ProgressReportItem> reportItems)
        {
            // Runs on the UI thread through the dispatcher, and creates a new dialog and view
            // model for each export.
            _progressDialog = new ProgressReportDialog();
            _progressDialogVm = new ProgressReportDialogViewModel(reportItems, OnProgressReportDialogClose);
            _progressDialogVm.OnCancelButtonClicked += OnProgressReportDialogCancel;
            _progressDialogVm.OnCompletion += ProgressReport_OnCompletion;

            _progressDialog.DataContext = _progressDialogVm;
            _progressDialog.Owner = ApplicationHandler.ParentWindow;

            _progressDialogVm.Title = UpgradeStudioResources.ExportingTitle;
            // Chooses the plural text for two or more items and the singular text for one; both
            // receive the item count.
            if (reportItems.Count > 1)
            {
                _progressDialogVm.ProgressDescription = string.Format(UpgradeStudioResources.ExportingMany, _progressDialogVm.ReportItems.Count);
            }
            else
            {
                _progressDialogVm.ProgressDescription = string.Format(UpgradeStudioResources.ExportingSingle, _progressDialogVm.ReportItems.Count);
            }

            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Visible);

            // Signalled before ShowDialog, because ShowDialog does not return until the dialog
            // closes; signalling after it would keep the export task waiting for the dialog's
            // whole lifetime.
            _launchProgressDialogWaitHandle.Set();

            _progressDialog.ShowDialog();
        }

        /// <summary>
        /// Defines what happens when the progress dialog is closed.
        ///  </summary>
        private void OnProgressReportDialogClose()
        {
            // Posts the close to the dispatcher, so the dialog and window state change on the UI
            // thread whatever thread raised the close.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => { CloseDialog(); }));
        }

        private void CloseDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.Close();
            }

            //Deactivate background
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Collapsed);
            // Resetting the event makes the next export task wait for its own dialog, and nulling
            // the fields turns later progress and completion callbacks into no-ops.
            _launchProgressDialogWaitHandle.Reset();
            _progressDialog = null;
            _progressDialogVm = null;

            GotoPreviousPage();
        }

        /// <summary>
        /// Uses the plural text only for two or more successes, so 0 or 1 both use the single form;
        /// for example, 3 of 4 gives the plural text with 3 and 4.
        /// </summary>
        private void ProgressReport_OnCompletion(int successCount)
        {
            if (_progressDialogVm != null)
            {
                if (successCount > 1)
                {
                    _progressDialogVm.ProgressStatus = string.Format(UpgradeStudioResources.ExportManyComplete, successCount, _progressDialogVm.ReportItems.Count);
                }
                else
                {
                    _progressDialogVm.ProgressStatus = string.Format(UpgradeStudioResources.ExportComplete, successCount);
                }
                _progressDialogVm.ProgressDescription = string.Empty;
            }
        }

        private void OnProgressReportDialogCancel()
        {
            // Only informs the user; the running export is not stopped.
            System.Windows.Forms.MessageBox.Show(UpgradeStudioResources.MsgBoxUnableToCancelOperationUpgradeStudio);
        }

        private void ContentCategory_OnExportStarted(ContentCategoryViewModel contentCategoryVm)
        {
            ExportAllContents(contentCategoryVm);
        }

        /// <summary>
        /// Raised for every orchestrator request, so repository checks finishing while no dialog is
        /// open change nothing.
        /// </summary>
        private void OrchestratorService_OnExecuteRequestCompleted(Guid servicerequestId, ServiceRequestState state)
        {
            lock (_progressLock)
            {
                if (_progressDialogVm != null)
                {
                    _progressDialogVm.PercentageCompletion = 100;

                    switch (state)
                    {
                        case ServiceRequestState.Completed:
                            _progressDialogVm.SetReportItemToComplete(servicerequestId.ToString(), ProgressStatus.Completed);
                            break;
                        default:
                            _progressDialogVm.SetReportItemToComplete(servicerequestId.ToString(), ProgressStatus.Failed);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the item sizes and checks free space first, then file existence, so a space failure
        /// takes precedence when both would fail. For example, items of 300 and 200 bytes need at
        /// least 500 bytes free. Only Success, NotEnoughDiskSpace or FileNotFound are returned.
        /// </summary>
        private ExportStatus Validate(IList<IContent> contents, string exportPath)
        {
            double importSize = contents.Sum(x => x.Size);

            var status = ExportStatus.Success;

            if (ValidateDiskSpace(importSize, exportPath))
            {
                if (!ValidateContentLocation(contents))
                    status = ExportStatus.FileNotFound;
            }
            else
                status = ExportStatus.NotEnoughDiskSpace;

            return status;
        }

        private bool ValidateDiskSpace(double importSize, string exportPath)
        {
            bool sufficientSpace = false;
            try
            {
                // Any exception from building the drive info or reading free space is logged and
                // counts as insufficient space.
                var drive = new DriveInfo(exportPath);
                var freeSpaceOnDrive = drive.AvailableFreeSpace * 1.0;
                if (freeSpaceOnDrive >= importSize)
                    sufficientSpace = true;
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }
            return sufficientSpace;
        }

        /// <summary>
        /// Returns true for null or empty input, stops at the first missing file, and treats any
        /// exception as a missing file.
        /// </summary>
        private bool ValidateContentLocation(IList<IContent> contents)
        {
            bool result = true;
            try
            {
                if (contents != null && contents.Count > 0)
                {
                    foreach (IContent c in contents)
                    {
                        if (!File.Exists(c.Location))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        private void GotoPreviousPage()
        {
            _logger.Info("goto previouspage");
            // With no view models left, navigation goes to the landing page; otherwise it returns
            // to Activate or Update if that was the last view, and to the device manager in every
            // other case.
            if (_trexVmManager.TrexViewModels.Count == 0)
            {
                _navigationManager.GotoView(ViewType.LandingPage);
            }
            else
            {
                _navigationManager.GotoView(
                    _navigationManager.LastView == ViewType.Activate || _navigationManager.LastView == ViewType.Update
                        ? _navigationManager.LastView
                        : ViewType.DeviceManager);
            }

            _successfullExport = false;
        }

        /// <summary>
        /// Gets the list of PCs/RSs in manual mode.
        /// </summary>
        /// <returns>List</returns>
        public async Task<List<IContent>> GetRfContents()
        {
            // Returns registration items from the registration file folder whose resolved id
            // matches no connected platform; errors are logged and the list gathered so far is
            // returned.
            var uncontacted = new List<IContent>();
            try
            {
                CancellationTokenSource cts = new CancellationTokenSource();

                ServiceRequestSpecifier srequestSpecification = new ServiceRequestSpecifier()
                {
                    ServiceRequestId = Guid.NewGuid(),
                    PlatformId = string.Empty,
                    UseCaseWorkItem = "EuCheckLocalRepo",
                    ServiceRequestPayload = UpgradeStudioConstants.Repositories.IpsRegistrationFileFolder
                };


                var result = await
                    _orchestratorService.ExecuteOrchestratorAsync(srequestSpecification,
                    cts.Token, new Progress<ServiceRequestProgressResult>(ServiceRequestProgressReporterCallback)).ConfigureAwait(false);

                if (result.RequestState == ServiceRequestState.Completed)
                {
                    var rskResult = (List<IContent>)result.ResultContainer;

                    // Only connected platforms count, so a registration of a disconnected platform
                    // is still returned.
                    var platforms = _platformManager.GetPlatforms().Where(p => p.ConnectionState == PlatformConnectionState.Connected).ToList();

                    if (rskResult != null)
                    {

                        // Keeps only NotApplicable items; for example, from two registrations and
                        // three updates only the two registrations remain to be matched.
                        rskResult.RemoveAll(c => c.ContentType != Content.NotApplicable);

                        foreach (var content in rskResult)
                        {
                            // determine the unknown PC/RS
                            var matchingPlatforms = platforms.Where(x => IpsDataResolver.ResolveToPlatformId(x.Id) == IpsDataResolver.ResolveToPlatformId(content.Id)).ToList();
                            if (matchingPlatforms.Count == 0)
                            {
                                uncontacted.Add(content);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

            return uncontacted;
        }

        /// <summary>
        /// Progress of repository checks is received here and ignored.
        /// </summary>
        private void ServiceRequestProgressReporterCallback(ServiceRequestProgressResult progress)
        {
        }

        private enum ExportStatus
        {
            Success,
            Failed,
            NotEnoughDiskSpace,
            FileNotFound
        }

        #endregion

    }
}
