/*
 * Models one content category as a bindable WPF view model, holding display state (name, icon,
 * busy and info-box visibility) and two lists of selectable contents, one for available and one
 * for installed items. User actions arrive through RelayCommand properties. Download, install and
 * uninstall collect the selected items through GetContents into one shared list and pass that list
 * to subscribers through events, while export and import only raise OnOperationStarted. Completion
 * notices from the orchestrator service are passed on through OnOperationCompleted.
 * SetContentCategories builds one new view model per requested content type, reusing this
 * instance's orchestrator and content manager and wiring the caller's callbacks to each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Application.Fred.Common.Controls.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using UpgradeStudio.Managers;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ContentCategoryViewModel : ObservableObject
    {
        #region Events
        /// <summary>
        /// Raised with this instance as the sender when a download, export or import begins; those
        /// three run on a worker task, so handlers are called off the UI thread.
        /// </summary>
        public event Action<ContentCategoryViewModel> OnOperationStarted;
        /// <summary>
        /// Raised by a download with ContentList after it has been refilled from the current
        /// selection; the list is only refilled when this event has a subscriber.
        /// </summary>
        public event Action<List<IContent>> OnProcessContents;
        public event Action<double> OnPercentageChanged;
        /// <summary>
        /// Raised for every request completion the orchestrator reports, with no check of which
        /// category started the request.
        /// </summary>
        public event Action<Guid, ServiceRequestState> OnOperationCompleted;
        /// <summary>
        /// Install and uninstall run synchronously on the thread that executes the command, and
        /// receive the same shared list instance as downloads.
        /// </summary>
        public event Action<List<IContent>> OnProcessInstallContents;
        public event Action<List<IContent>> OnProcessUninstallContents;
        #endregion
        #region Properties
        /// <summary>
        /// The <see cref="Module" /> property's name.
        /// </summary>
        public const string ModulePropertyName = "Module";

        public string Module
        {
            get
            {
                return _module;
            }

            set
            {
                if (_module == value)
                    return;

                _module = value;

                RaisePropertyChanged(ModulePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Type" /> property's name.
        /// </summary>
        public const string TypePropertyName = "Type";

        /// <summary>
        /// Selects the category; SetContentCategories sets it together with Name and Icon, and it
        /// stays Package when a content type matches no case there.
        /// </summary>
        public Content Type
        {
            get
            {
                return _type;
            }

            set
            {
                if (_type == value)
                    return;

                RaisePropertyChanging(TypePropertyName);
                _type = value;

                RaisePropertyChanged(TypePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Name" /> property's name.
        /// </summary>
        public const string NamePropertyName = "Name";

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (_name == value)
                    return;

                RaisePropertyChanging(NamePropertyName);
                _name = value;

                RaisePropertyChanged(NamePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Icon" /> property's name.
        /// </summary>
        public const string IconPropertyName = "Icon";

        public ImageSource Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                if (_icon == value)
                    return;

                RaisePropertyChanging(IconPropertyName);
                _icon = value;

                RaisePropertyChanged(IconPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="OperationResultMessage" /> property's name.
        /// </summary>
        public const string OperationResultMessagePropertyName = "OperationResultMessage";

        /// <summary>
        /// Like the other setters, this compares references, so changing the existing list in place
        /// raises no change notification; only assigning a different list does.
        /// </summary>
        public List<string> OperationResultMessage
        {
            get
            {
                return _opMessage;
            }

            set
            {
                if (_opMessage == value)
                    return;

                RaisePropertyChanging(OperationResultMessagePropertyName);
                _opMessage = value;

                RaisePropertyChanged(OperationResultMessagePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="OperationResultMessageVisibility" /> property's name.
        /// </summary>
        public const string OperationResultMessageVisibilityPropertyName = "OperationResultMessageVisibility";
        /// <summary>
        /// Starts as Visibility.Visible, because that is the enum's default value and no
        /// initializer is given.
        /// </summary>
        private Visibility _opMsgVisibility;

        public Visibility OperationResultMessageVisibility
        {
            get
            {
                return _opMsgVisibility;
            }

            set
            {
                if (_opMsgVisibility == value)
                    return;

                RaisePropertyChanging(OperationResultMessageVisibilityPropertyName);
                _opMsgVisibility = value;

                RaisePropertyChanged(OperationResultMessageVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsBusyIconVisibility" /> property's name.
        /// </summary>
        public const string IsBusyIconVisibilityPropertyName = "IsBusyIconVisibility";

        public Visibility IsBusyIconVisibility
        {
            get
            {
                return _isBusyIconVisibility;
            }

            set
            {
                if (_isBusyIconVisibility == value)
                    return;

                RaisePropertyChanging(IsBusyIconVisibilityPropertyName);
                _isBusyIconVisibility = value;

                RaisePropertyChanged(IsBusyIconVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsBusyMessageString" /> property's name.
        /// </summary>
        public const string IsBusyMessageStringPropertyName = "IsBusyMessageString";

        public string IsBusyMessageString
        {
            get
            {
                return _isBusyMessageString;
            }

            set
            {
                if (_isBusyMessageString == value)
                    return;

                RaisePropertyChanging(IsBusyMessageStringPropertyName);
                _isBusyMessageString = value;

                RaisePropertyChanged(IsBusyMessageStringPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="InfoBoxVisibility" /> property's name.
        /// </summary>
        public const string InfoBoxVisibilityPropertyName = "InfoBoxVisibility";

        public Visibility InfoBoxVisibility
        {
            get
            {
                return _infoBoxVisibility;
            }

            set
            {
                if (_infoBoxVisibility == value)
                    return;

                RaisePropertyChanging(InfoBoxVisibilityPropertyName);
                _infoBoxVisibility = value;

                RaisePropertyChanged(InfoBoxVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="InfoBoxMessage" /> property's name.
        /// </summary>
        public const string InfoBoxMessagePropertyName = "InfoBoxMessage";

        public string InfoBoxMessage
        {
            get
            {
                return _message;
            }

            set
            {
                if (_message == value)
                    return;

                RaisePropertyChanging(InfoBoxMessagePropertyName);
                _message = value;

                RaisePropertyChanged(InfoBoxMessagePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="InfoBoxIcon" /> property's name.
        /// </summary>
        public const string InfoBoxIconPropertyName = "InfoBoxIcon";

        public ImageSource InfoBoxIcon
        {
            get
            {
                return _infoBoxIcon;
            }

            set
            {
                if (_infoBoxIcon == value)
                    return;

                RaisePropertyChanging(InfoBoxIconPropertyName);
                _infoBoxIcon = value;

                RaisePropertyChanged(InfoBoxIconPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="AvailableUpdateVisibility" /> property's name.
        /// </summary>
        public const string AvailableUpdateVisibilityPropertyName = "AvailableUpdateVisibility";

        public Visibility AvailableUpdateVisibility
        {
            get
            {
                return _availableUpdateVisibility;
            }

            set
            {
                if (_availableUpdateVisibility == value)
                    return;

                RaisePropertyChanging(AvailableUpdateVisibilityPropertyName);
                _availableUpdateVisibility = value;
                RaisePropertyChanged(AvailableUpdateVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ShowDetailsVisibility" /> property's name.
        /// </summary>
        public const string ShowDetailsVisibilityPropertyName = "ShowDetailsVisibility";
        /// <summary>
        /// Starts Visible while HideDetailsVisibility starts Collapsed; ShowDetailsCommand and
        /// HideDetailsCommand always set the two to opposite values, so exactly one of them shows
        /// at a time.
        /// </summary>
        private Visibility _showDetailsVisibility;

        public Visibility ShowDetailsVisibility
        {
            get
            {
                return _showDetailsVisibility;
            }

            set
            {
                if (_showDetailsVisibility == value)
                    return;

                RaisePropertyChanging(ShowDetailsVisibilityPropertyName);
                _showDetailsVisibility = value;

                RaisePropertyChanged(ShowDetailsVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="HideDetailsVisibility" /> property's name.
        /// </summary>
        public const string HideDetailsVisibilityPropertyName = "HideDetailsVisibility";
        private Visibility _hideDetailsVisibility = Visibility.Collapsed;

        public Visibility HideDetailsVisibility
        {
            get
            {
                return _hideDetailsVisibility;
            }

            set
            {
                if (_hideDetailsVisibility == value)
                    return;

                RaisePropertyChanging(HideDetailsVisibilityPropertyName);
                _hideDetailsVisibility = value;

                RaisePropertyChanged(HideDetailsVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="TabIndex" /> property's name.
        /// </summary>
        public const string TabIndexPropertyName = "TabIndex";
        /// <summary>
        /// Decides which list GetContents reads: 1 selects InstalledContentsViewModel, and every
        /// other value, including the default 0, selects ContentsViewModel.
        /// </summary>
        private int _tabIndex;

        public int TabIndex
        {
            get
            {
                return _tabIndex;
            }

            set
            {
                if (_tabIndex == value)
                    return;

                RaisePropertyChanging(TabIndexPropertyName);
                _tabIndex = value;

                RaisePropertyChanged(TabIndexPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="CategoryVisibility" /> property's name.
        /// </summary>
        public const string CategoryVisibilityPropertyName = "CategoryVisibility";

        public Visibility CategoryVisibility
        {
            get
            {
                return _categoryVisibility;
            }

            set
            {
                if (_categoryVisibility == value)
                    return;

                RaisePropertyChanging(CategoryVisibilityPropertyName);
                _categoryVisibility = value;

                RaisePropertyChanged(CategoryVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ContentsViewModel" /> property's name.
        /// </summary>
        public const string ContentsViewModelPropertyName = "ContentsViewModel";

        public ContentsViewModel ContentsViewModel
        {
            get
            {
                return _contentsViewModel;
            }

            set
            {
                // Unlike the other setters there is no equality check here, so assigning the same
                // instance still raises PropertyChanged.
                _contentsViewModel = value;

                RaisePropertyChanged(ContentsViewModelPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="InstalledContentsViewModel" /> property's name.
        /// </summary>
        public const string InstalledContentsViewModelPropertyName = "InstalledContentsViewModel";
        /// <summary>
        /// Holds installed items and is read by GetContents when TabIndex is 1.
        /// </summary>
        private ContentsViewModel _installedContentsViewModel = new ContentsViewModel();

        public ContentsViewModel InstalledContentsViewModel
        {
            get
            {
                return _installedContentsViewModel;
            }

            set
            {
                _installedContentsViewModel = value;

                RaisePropertyChanged(InstalledContentsViewModelPropertyName);
            }
        }
        /// <summary>
        /// The command properties are assigned once in the constructor; the private setters keep
        /// bindings from replacing them.
        /// </summary>
        public RelayCommand ProcessInstallContentsCommand
        {
            get;
            private set;
        }

        public RelayCommand ProcessUninstallContentsCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Download, export and import each start a Task, so the command returns at once and the
        /// work runs on a thread-pool thread.
        /// </summary>
        public RelayCommand DownloadCommand
        {
            get;
            private set;
        }

        public RelayCommand ExportCommand
        {
            get;
            private set;
        }

        public RelayCommand ImportCommand
        {
            get;
            private set;
        }

        public RelayCommand ShowDetailsCommand
        {
            get;
            private set;
        }

        public RelayCommand HideDetailsCommand
        {
            get;
            private set;
        }

        public RelayCommand HideInfoBoxCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the same List instance each time; the next GetContents call clears and refills
        /// it, so a handler that keeps the reference will see its contents change.
        /// </summary>
        public List<IContent> ContentList
        {
            get { return _contentsList; }
        }

        #endregion
        #region internal variables
        public PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Overwritten with a fresh list in the constructor and reused after that; GetContents only
        /// clears and refills it.
        /// </summary>
        private List<IContent> _contentsList = new List<IContent>();
        private IOrchestratorService _orchestratorService;
        private ILogger _logger;
        private string _module = string.Empty;
        private Content _type = Content.Package;
        private string _name = string.Empty;
        /// <summary>
        /// Field initializers run before the constructor body and look up WPF application
        /// resources, so constructing this class needs a running Application that defines these
        /// keys; FindResource throws when a key is missing.
        /// </summary>
        private ImageSource _icon = (ImageSource)Application.Current.FindResource("DeviceDescriptionIcon");
        private List<string> _opMessage = new List<string>();
        private Visibility _isBusyIconVisibility = Visibility.Collapsed;
        private string _isBusyMessageString = string.Empty;
        private Visibility _infoBoxVisibility = Visibility.Collapsed;
        private string _message = string.Empty;
        /// <summary>
        /// Default info-box icon; nothing in this class changes it except an assignment through
        /// InfoBoxIcon.
        /// </summary>
        private ImageSource _infoBoxIcon = (ImageSource)Application.Current.FindResource("PositiveActionResultIcon");
        private Visibility _availableUpdateVisibility = Visibility.Collapsed;
        private Visibility _categoryVisibility = Visibility.Collapsed;
        private bool _continueExport;
        private ContentsViewModel _contentsViewModel = new ContentsViewModel();
        private IContentManager _contentManager;
        #endregion
        /// <summary>
        /// Initializes a new instance of the ContentCategoryViewModel class.
        /// </summary>
        public ContentCategoryViewModel(IOrchestratorService orchestratorService, IContentManager contentManager)
        {
            // The logger is only written to by SetContentCategories when building a category
            // fails.
            _logger = new Log4NetLogging(typeof(ContentCategoryViewModel));
            _contentsList = new List<IContent>();
            _orchestratorService = orchestratorService;
            // The orchestrator keeps a reference to this instance through this handler, and every
            // instance built by SetContentCategories adds its own; a null orchestrator throws
            // here.
            _orchestratorService.OnExecuteRequestCompleted += OrchestratorService_OnExecuteRequestCompleted;
            _contentManager = contentManager;
            ProcessInstallContentsCommand = new RelayCommand(ProcessInstallContents);
            ProcessUninstallContentsCommand = new RelayCommand(ProcessUninstallContents);
            // Wrapping the call in a task keeps the UI responsive, but it means GetContents reads
            // the bound content lists from a worker thread.
            DownloadCommand = new RelayCommand(() => { Task.Factory.StartNew(() => { ExecuteDownload(); }); });
            // Export and import both only announce the start of an operation; whatever follows is
            // left to OnOperationStarted handlers.
            ExportCommand = new RelayCommand(() => { Task.Factory.StartNew(() => { ExecuteOperation(); }); });
            ImportCommand = new RelayCommand(() => { Task.Factory.StartNew(() => { ExecuteImport(); }); });
            // Only hides the info box; its message and icon stay as they were for the next time it
            // is shown.
            HideInfoBoxCommand = new RelayCommand(() => { InfoBoxVisibility = Visibility.Collapsed; });
            // Show and hide details swap the two visibility flags so that the button for the
            // opposite action appears.
            ShowDetailsCommand = new RelayCommand(() => { ShowDetailsVisibility = Visibility.Collapsed; HideDetailsVisibility = Visibility.Visible; });
            HideDetailsCommand = new RelayCommand(() => { ShowDetailsVisibility = Visibility.Visible; HideDetailsVisibility = Visibility.Collapsed; });
        }

        /// <summary>
        /// Rebuilds ContentList from the items whose IsSelected is true, in their order in the
        /// chosen list. For example, with TabIndex 0 and the second and fourth available items
        /// selected, ContentList ends up holding exactly those two; with nothing selected it ends
        /// up empty.
        /// </summary>
        public void GetContents()
        {
            // Clearing first keeps a previous selection from being carried into this run.
            _contentsList.Clear();

            // Any TabIndex other than 1 falls back to the available-contents list, so an
            // unexpected tab value never leaves the selection empty by itself.
            var selectedList = TabIndex == 1 ? InstalledContentsViewModel.Contents : ContentsViewModel.Contents;
            foreach (var item in selectedList)
            {
                if (item.IsSelected)
                {
                    _contentsList.Add(item);
                }
            }
        }

        /// <summary>
        /// Passes the orchestrator's request id and state through unchanged; when nobody has
        /// subscribed the notice is dropped.
        /// </summary>
        private void OrchestratorService_OnExecuteRequestCompleted(Guid serviceRequestId, ServiceRequestState state)
        {
            if (OnOperationCompleted != null)
            {
                OnOperationCompleted(serviceRequestId, state);
            }
        }

        /// <summary>
        /// Announces the start first and then collects and hands over the selection, so
        /// OnOperationStarted handlers run before ContentList is refilled.
        /// </summary>
        private void ExecuteDownload()
        {
            if (OnOperationStarted != null)
            {
                OnOperationStarted(this);
            }
            // GetContents is called only inside this check, so without an OnProcessContents
            // subscriber ContentList keeps whatever the last operation left in it.
            if (OnProcessContents != null)
            {
                GetContents();
                OnProcessContents(this.ContentList); 
            }
        }

        /// <summary>
        /// Runs for the export command on a worker task and does nothing beyond raising
        /// OnOperationStarted.
        /// </summary>
        private void ExecuteOperation()
        {
            if (OnOperationStarted != null)
            {
                OnOperationStarted(this);
            }
        }

        /// <summary>
        /// Runs for the import command on a worker task; it behaves exactly like ExecuteOperation.
        /// </summary>
        private void ExecuteImport()
        {
            if (OnOperationStarted != null)
            {
                OnOperationStarted(this);
            }
        }

        /// <summary>
        /// Called directly by its RelayCommand, so the selection is read and the handler runs on
        /// the thread that executed the command.
        /// </summary>
        private void ProcessInstallContents()
        {
            if (OnProcessInstallContents != null)
            {
                GetContents();
                OnProcessInstallContents(this.ContentList);
            }
           
        }

        /// <summary>
        /// Mirrors ProcessInstallContents but raises OnProcessUninstallContents with the same
        /// shared ContentList.
        /// </summary>
        private void ProcessUninstallContents()
        {
            if (OnProcessUninstallContents != null)
            {
                GetContents();
                OnProcessUninstallContents(this.ContentList);
            }

        }

        /// <summary>
        /// Returns one view model per entry of contentTypes in the same order, so duplicates give
        /// duplicate view models and an empty input gives an empty list. Each child shares this
        /// instance's orchestrator, so one completed request reaches processCompleted once per
        /// child: with three categories built, a single completion calls it three times.
        /// </summary>
        public List<ContentCategoryViewModel> SetContentCategories(List<Content> contentTypes, Action<ContentCategoryViewModel> processStarted, Action<double> processRunning, Action<Guid, ServiceRequestState> processCompleted)
        {
            var contentCategoryViewModels = new List<ContentCategoryViewModel>();
            // A null contentTypes throws from this foreach; it sits outside the try block and is
            // not caught.
            foreach (var item in contentTypes)
            {
                try
                {
                    // Constructing the child can throw when a resource lookup fails; the catch
                    // below then skips this content type.
                    var contentCategoryViewModel = new ContentCategoryViewModel(_orchestratorService, _contentManager);
                    contentCategoryViewModel.OnOperationStarted += processStarted;
                    contentCategoryViewModel.OnPercentageChanged += processRunning;
                    contentCategoryViewModel.OnOperationCompleted += processCompleted;

                    // A content type with no case here, such as Package, still gets added with the
                    // defaults: Type Package, an empty Name and the DeviceDescriptionIcon image.
                    // OperatingSystem and KBA both use the KbaIcon resource.
                    switch (item)
                    {
                        case Content.SynchronizationFiles:
                            contentCategoryViewModel.Type = Content.SynchronizationFiles;
                            contentCategoryViewModel.Name = MainResources.TrexSynchronizationFiles;
                            contentCategoryViewModel.Icon = (ImageSource)Application.Current.FindResource("RegistrationInformationIcon");
                            break;
                        case Content.DeviceDescription:
                            contentCategoryViewModel.Type = Content.DeviceDescription;
                            contentCategoryViewModel.Name = MainResources.DeviceDescription;
                            contentCategoryViewModel.Icon = (ImageSource)Application.Current.FindResource("DeviceDescriptionIcon");
                            break;
                        case Content.Application:
                            contentCategoryViewModel.Type = Content.Application;
                            contentCategoryViewModel.Name = MainResources.Application;
                            contentCategoryViewModel.Icon = (ImageSource)Application.Current.FindResource("ApplicationsIcon");
                            break;
                        case Content.Firmware:
                            contentCategoryViewModel.Type = Content.Firmware;
                            contentCategoryViewModel.Name = MainResources.Firmware;
                            contentCategoryViewModel.Icon = (ImageSource)Application.Current.FindResource("FirmwareIcon");
                            break;
                        case Content.OperatingSystem:
                            contentCategoryViewModel.Type = Content.OperatingSystem;
                            contentCategoryViewModel.Name = MainResources.OperatingSystem;
                            contentCategoryViewModel.Icon = (ImageSource)Application.Current.FindResource("KbaIcon");
                            break;
                        case Content.KBA:
                            contentCategoryViewModel.Type = Content.KBA;
                            contentCategoryViewModel.Name = MainResources.Kba;
                            contentCategoryViewModel.Icon = (ImageSource)Application.Current.FindResource("KbaIcon");
                            break;
                        case Content.DocumentFiles:
                            contentCategoryViewModel.Type = Content.DocumentFiles;
                            contentCategoryViewModel.Name = MainResources.Manual;
                            contentCategoryViewModel.Icon = (ImageSource)Application.Current.FindResource("ManualsIcon");
                            break;
                    }
                    // Reached only when construction, event wiring and the resource lookup all
                    // succeeded for this content type.
                    contentCategoryViewModels.Add(contentCategoryViewModel);
                }
                catch (Exception)
                {
                    // Only a fixed message is logged at Info level; the exception and the content
                    // type that failed are not recorded, and the loop goes on with the next entry.
                    _logger.Info("Error setting content category.");

                    continue;
                }
            }

            return contentCategoryViewModels;
        }
    }
}
