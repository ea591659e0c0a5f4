/*
 * Drives a WPF window that imports device description files into the local content repository. A
 * browse reads device data from either one .fdix package or a set of DD files through the import
 * service, then fills the bound fields. Changing Protocol reloads the manufacturer lists, and
 * changing the number format converts every numeric field between hex and decimal. Import runs on
 * a background task that waits on a reset event until the progress dialog exists, then calls the
 * service, which writes into a temporary folder. The orchestrator then moves the results into
 * per-serial-number folders. Closing the progress dialog resets that event, closes the window and
 * navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;
using Velledex.InPlant.Application.Fred.CustomUserControls;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Common.Configurations;
using ISettings = Velledex.InPlant.Common.Configurations.ISettings;
using FileToolkit = Velledex.InPlant.Application.Fred.Common.Helpers.FileToolkit;
using DdProtocol = Velledex.InPlant.Services.IPS.DdImportService.Models.Protocol;
using Velledex.InPlant.Common.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using UpgradeStudio.Extensions;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.Properties;
using System.Windows.Forms;
using IWin32Window = System.Windows.Forms.IWin32Window;
using MessageBox = System.Windows.Forms.MessageBox;
using Application = System.Windows.Application;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace UpgradeStudio.ViewModel
{
    public class DdImportViewModel : ViewModelBase
    {
        /// <summary>
        /// User-scoped settings; the constructor reads the registration file folder and the content
        /// repository folder from here.
        /// </summary>
        private readonly ISettings _userSettings = new AppConfigSettings(Configuration.User);
        /// <summary>
        /// Help file name, resolved by HelpAction against the folder of the entry assembly.
        /// </summary>
        private const String HELPPROCESSNAME = "UpgradeStudio.chm";
        private readonly IPlatformDdImportService _ddImportService;
        private readonly IContentManager _contentManager;
        private ITrexVmListManager _trexVmManager;
        private IPlatformManager _platformManager;
        /// <summary>
        /// Created once in the constructor and reused by every browse; RestoreDirectory puts the
        /// working directory back after each use.
        /// </summary>
        private OpenFileDialog dialog;
        private INavigationManager _navigationManager;
        private List<string> _numberFormatList = new List<string>
        {
            NumberFormat.Hexadecimal,
            NumberFormat.Decimal
        };

        private List<string> _protocolList = new List<string>
        {
            DisplayProtocol.HART,
            DisplayProtocol.FF
        };

        private List<string> _dictionaryTypeList = new List<string>
        {
            DictionaryType.Manufacturer,
            DictionaryType.Standard
        };

        private List<string> _manufacturerNameList = new List<string>();
        private List<string> _manufacturerIdList = new List<string>();

        private string _dictionaryName;
        private string _deviceType;
        private string _deviceName;
        private string _protocol;
        private string _ddRevision;
        private string _deviceRevision;

        /// <summary>
        /// Each entry pairs a position number with an (id, name) pair, numbered in the order the
        /// name-sorted pairs are enumerated in UpdateManufacturers; UpdateManufacturerId maps a
        /// selected index back to an id through these numbers.
        /// </summary>
        private List<KeyValuePair<int,KeyValuePair<String,String>>> _keyedManufacturers;

        /// <summary>
        /// Created on the UI thread in LaunchProgressDialog and cleared in CloseDialog; the import
        /// task first touches it after the wait handle is set, which happens after it is assigned.
        /// </summary>
        private ProgressReportDialogViewModel _progressDialogVm;
        private CustomUserControls.ProgressReportDialog _progressDialog;
        /// <summary>
        /// Starts unset; LaunchProgressDialog sets it once the dialog and its view model exist, and
        /// CloseDialog resets it so the next import waits again.
        /// </summary>
        private ManualResetEvent _launchProgressDialogWaitHandle;
       
        //list of serialnumbers to import the selected fdi
        private List<string> serialNumbers;
        private string _selectedNumberFormat;
        private bool _successfullImport;
        private ILogger _logger;
        /// <summary>
        /// File names only, for display; the full paths the service receives are held in
        /// _selectedFiles.
        /// </summary>
        private List<string> _fileList;
        private bool _isDictionaryEnabled;
        private bool _isImportEnabled;
        private string _userInPath;
        private bool _isDeviceEnabled = true;
        private Visibility _genericPanelVisibility = Visibility.Collapsed;
        private Visibility _mainPanelVisibility;
        private string _genericMessagePlaceholder;
        /// <summary>
        /// Full paths of the DD files to import; rebuilt by each browse and passed as
        /// DeviceInfo.DdFiles on import.
        /// </summary>
        private List<string> _selectedFiles;
        /// <summary>
        /// -1 means no entry is selected in the manufacturer lists.
        /// </summary>
        private int _manufacturerIdIndex = -1;
        private int _manufacturerNameIndex = -1;
        private string _manufacturerId;
        private string _manufacturerName;
        /// <summary>
        /// Start as empty strings, so when ClearFields assigns string.Empty to an untouched field
        /// the equality guard in the setter returns at once.
        /// </summary>
        private string _manufacturerIdText = "";
        private string _manufacturerNameText = "";
        /// <summary>
        /// Id to name pairs for the current protocol, with keys written in the currently selected
        /// number format; the id and name lookups search this collection.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> _manufacturers;
        private IUserAccount _loggedUserAccount;
        private IOrchestratorService _orchestratorService;

        public ObservableCollection<KeyValuePair<string,string>> Manufacturers
        {
            get => _manufacturers;
            set
            {
                _manufacturers = value;
                RaisePropertyChanged("Manufacturers");
            }
        }

        public List<string> FileList
        {
            get { return _fileList; }
            set
            {
                _fileList = value;
                RaisePropertyChanged("FileList");
            }
        }

        public List<string> NumberFormatList
        {
            get { return _numberFormatList; }
            set { _numberFormatList = value; }
        }

        public List<string> ProtocolList
        {
            get { return _protocolList; }
            set { _protocolList = value; }
        }

        public List<string> DictionaryTypeList
        {
            get { return _dictionaryTypeList; }
            set { _dictionaryTypeList = value; }
        }

        public List<string> ManufacturerNameList
        {
            get => _manufacturerNameList;
            set
            {
                _manufacturerNameList = value;
                RaisePropertyChanged("ManufacturerNameList");
            }
        }
        public List<string> ManufacturerIdList
        {
            get => _manufacturerIdList;
            set
            {
                _manufacturerIdList = value;
                RaisePropertyChanged("ManufacturerIdList");
            }
        }

        public string FilePath { get; set; }

        /// <summary>
        /// A value that fails the check for the current number format is dropped without a change
        /// notification, so the field keeps its previous value; for example "1A" is refused while
        /// Decimal is selected. Null or empty always passes, which is how ClearFields blanks it.
        /// </summary>
        public string DeviceType
        {
            get { return _deviceType; }
            set
            {
                if (!IsValueInCorrectFormat(value))
                {
                    return;
                }

                _deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

        /// <summary>
        /// Same check as DeviceType: rejected input leaves the last accepted value in place.
        /// </summary>
        public string DeviceRevision
        {
            get { return _deviceRevision; }
            set
            {
                if (!IsValueInCorrectFormat(value))
                {
                    return;
                }

                _deviceRevision = value;
                RaisePropertyChanged("DeviceRevision");
            }
        }

        /// <summary>
        /// Same check as DeviceType: rejected input leaves the last accepted value in place.
        /// </summary>
        public string DdRevision
        {
            get { return _ddRevision; }
            set
            {
                if (!IsValueInCorrectFormat(value))
                {
                    return;
                }

                _ddRevision = value;
                RaisePropertyChanged("DdRevision");
            }
        }

        public string ManufacturerId
        {
            get => _manufacturerId;
            set
            {
                _manufacturerId = value;
                RaisePropertyChanged("ManufacturerId");
            }
        }

        /// <summary>
        /// Also copies the name into ManufacturerNameText through UpdateManufacturerName, which
        /// writes the backing field directly and so skips the id lookup that the
        /// ManufacturerNameText setter would run.
        /// </summary>
        public string ManufacturerName
        {
            get => _manufacturerName;
            set
            {
                _manufacturerName = value;
                UpdateManufacturerName(_manufacturerName);
                RaisePropertyChanged("ManufacturerName");
            }
        }

        /// <summary>
        /// Every assignment, even of an unchanged value, reloads the manufacturer lists for the
        /// protocol; the id and name texts are left as they are.
        /// </summary>
        public string Protocol
        {
            get { return _protocol; }
            set
            {
                _protocol = value;
                RaisePropertyChanged("Protocol");
                UpdateManufacturers();
            }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        public string DictionaryName
        {
            get { return _dictionaryName; }
            set
            {
                _dictionaryName = value;
                RaisePropertyChanged("DictionaryName");
            }
        }

        public bool IsImportEnabled
        {
            get { return _isImportEnabled; }
            set
            {
                _isImportEnabled = value;
                RaisePropertyChanged("IsImportEnabled");
            }
        }

        /// <summary>
        /// The equality guard stops a repeated assignment from redoing the lookup, and an id in the
        /// wrong format is ignored. An accepted id looks up its name in Manufacturers and shows it;
        /// when the id matches nothing, the name text keeps its old value.
        /// </summary>
        public string ManufacturerIdText
        {
            get => _manufacturerIdText;
            set
            {
                if (value == _manufacturerIdText)
                {
                    return;
                }

                if (!IsValueInCorrectFormat(value))
                {
                    return;
                }

                _manufacturerIdText = value;
                UpdateManufacturerNameById(_manufacturerIdText);
                RaisePropertyChanged("ManufacturerIdText");
            }
        }

        public int ManufacturerIdIndex
        {
            get => _manufacturerIdIndex;
            set
            {
                _manufacturerIdIndex = value;
                RaisePropertyChanged("ManufacturerIdIndex");
            }
        }

        /// <summary>
        /// No format check applies here. A name fills the id only when exactly one manufacturer
        /// carries it, as decided in UpdateManufacturerIdByName.
        /// </summary>
        public string ManufacturerNameText
        {
            get => _manufacturerNameText;
            set
            {
                if (_manufacturerNameText == value)
                {
                    return;
                }
                _manufacturerNameText = value;
                UpdateManufacturerIdByName(_manufacturerNameText);
                RaisePropertyChanged("ManufacturerNameText");
            }
        }

        public int ManufacturerNameIndex
        {
            get => _manufacturerNameIndex;
            set
            {
                _manufacturerNameIndex = value;
                RaisePropertyChanged("ManufacturerNameIndex");
            }
        }

        public bool IsDeviceEnabled
        {
            get { return _isDeviceEnabled; }
            set
            {
                _isDeviceEnabled = value;
                RaisePropertyChanged("IsDeviceEnabled");
            }
        }

        public bool IsDictionaryEnabled
        {
            get { return _isDictionaryEnabled; }
            set
            {
                _isDictionaryEnabled = value;
                RaisePropertyChanged("IsDictionaryEnabled");
            }
        }

        /// <summary>
        /// Made visible, with the main panel collapsed, when the folder prompt in ShowImportDialog
        /// is cancelled.
        /// </summary>
        public Visibility GenericPanelVisibility
        {
            get => _genericPanelVisibility;
            set
            {
                _genericPanelVisibility = value;
                RaisePropertyChanged("GenericPanelVisibility");
            }
        }

        public Visibility MainPanelVisibility
        {
            get => _mainPanelVisibility;
            set
            {
                _mainPanelVisibility = value;
                RaisePropertyChanged("MainPanelVisibility");
            }
        }

        public string GenericMessagePlaceholder
        {
            get => _genericMessagePlaceholder;
            set
            {
                _genericMessagePlaceholder = value;
                RaisePropertyChanged("GenericMessagePlaceholder");
            }
        }

        /// <summary>
        /// The guard matters because ChangeFormat reparses every field as the old format. Running
        /// it twice for one switch would misread values already converted: decimal "26" read again
        /// as hex gives 38.
        /// </summary>
        public string SelectedNumberFormat
        {
            get { return _selectedNumberFormat; }
            set
            {
                if (_selectedNumberFormat == value)
                {
                    return;
                }

                _selectedNumberFormat = value;
                RaisePropertyChanged("SelectedNumberFormat");
                ChangeFormat();
            }
        }

        public RelayCommand BrowseCommand { get; set; }
        public RelayCommand ImportCommand { get; set; }
        public RelayCommand<Window> CloseCommand { get; set; }
        public RelayCommand<Window> HelpCommand { get; set; }
        public RelayCommand CheckNumberCommand { get; set; }
        public RelayCommand ManufacturerNameChangedCommand { get; set; }
        public RelayCommand ManufacturerIdChangedCommand { get; set; }

        /// <summary>
        /// Wires the commands and lists registration files matching "2101*.xml" in every subfolder
        /// of the configured registration repository; the matches become serialNumbers, one
        /// progress row each on import. With no match the list is set to null, which
        /// CreateReportItems turns into one unnamed row, and a folder prompt is started; otherwise
        /// _userInPath comes from the content repository setting.
        /// </summary>
        public DdImportViewModel(IPlatformDdImportService ddImportService,
            IContentManager contentManager, IOrchestratorService orchestratorService, 
            ITrexVmListManager trexVmManager, INavigationManager navigationManager,
            IPlatformManager paltformManager)
        {
            _contentManager = contentManager;
            _ddImportService = ddImportService;
            _trexVmManager = trexVmManager;
            _logger = new Log4NetLogging(typeof(DdImportViewModel));
            BrowseCommand = new RelayCommand(BrowseAction);
            HelpCommand = new RelayCommand<Window>(HelpAction);
            ImportCommand = new RelayCommand(ImportAction);
            CloseCommand = new RelayCommand<Window>(CloseAction);
            CheckNumberCommand = new RelayCommand(CheckNumber);
            // Created unset so an import task blocks until LaunchProgressDialog has built the
            // dialog.
            _launchProgressDialogWaitHandle = new ManualResetEvent(false);
            // Maps the position chosen in the name list to its id through _keyedManufacturers.
            ManufacturerNameChangedCommand = new RelayCommand(() =>
            {
                UpdateManufacturerId(ManufacturerNameIndex);
            });
            // Re-runs the id to name lookup for the current id text.
            ManufacturerIdChangedCommand = new RelayCommand(() =>
            {
                UpdateManufacturerNameById(ManufacturerIdText);
            });
            var fileToolkit = new FileToolkit();
            serialNumbers = fileToolkit.ListFilenamesInDirectory(_userSettings.GetValue("IpsRegistrationFileRepository"), "2101*.xml", SearchOption.AllDirectories);
            _navigationManager = navigationManager;
            _platformManager = paltformManager;
            _orchestratorService = orchestratorService;

            if (serialNumbers.Count == 0)
            {
                serialNumbers = null;
                // StartNew returns at once, so the constructor finishes before the folder prompt
                // appears; ShowImportDialog reaches the UI thread through the dispatcher itself.
                System.Threading.Tasks.Task.Factory.StartNew(() => ShowImportDialog());
            }
            else
                _userInPath = _userSettings.GetValue("IpsContentRepository");
            // Accepts any file type and several files at once; BrowseAction then chooses the FDI
            // or the DD path from the selection.
            dialog = new OpenFileDialog
            {
                Filter = "All files (*.*)|*.*",
                Multiselect = true,
                RestoreDirectory = true,
            };
        }

        /// <summary>
        /// Opens the compiled help file found in the folder of the entry assembly.
        /// </summary>
        private void HelpAction(Window window)
        {
            string appDirPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string helppath = Path.Combine(appDirPath, HELPPROCESSNAME);
            Help.ShowHelp(null, helppath);
        }

        /// <summary>
        /// A null window does nothing, not even navigation; otherwise the window closes and
        /// GotoPreviousPage picks the view to return to.
        /// </summary>
        private void CloseAction(Window window)
        {
            if (window != null)
            {
                window.Close();
                GotoPreviousPage();
            }
        }

        /// <summary>
        /// Items whose ContentType is Unknown are left out before the platform list is refreshed.
        /// Any exception is logged at Info level and swallowed, so a failing refresh does not turn
        /// a completed import into a failure.
        /// </summary>
        private void RefreshTvmListAfterImport(List<IContent> addedContents)
        {
            try
            {
                var newUpgradeFilesList = addedContents.
                        Where(c => c.ContentType != Content.Unknown)
                        .ToList();

                var platforms = _platformManager.GetPlatforms();
                var cnt = platforms.Count;
                _trexVmManager.RefreshOldTvmPlatforms(platforms, newUpgradeFilesList);
            }
            catch (Exception e)
            {
                _logger.Info(e.Message);
            }
        }

        /// <summary>
        /// Collects the form into a DeviceInfo on the calling thread, queues the progress dialog on
        /// the dispatcher and starts the import on a background task. The task blocks on the wait
        /// handle until the dialog exists, because every outcome, including invalid input, is
        /// reported through _progressDialogVm.
        /// </summary>
        private void ImportAction()
        {
            // Maps the display protocol to the service value; any value other than HART, null
            // included, maps to FF.
            string protocol = Protocol == DisplayProtocol.HART ? DdProtocol.Hart : DdProtocol.FF;
            var serviceRequestId = Guid.NewGuid();
            // GetTempPath ends in a separator, so this names a folder "_<guid>" inside the temp
            // directory, unique per import; the service writes there and MoveContentsFromTmpDir
            // reads from it.
            var tmpPath = Path.GetTempPath() + "_" + serviceRequestId;
            //SECTION: Show Progress Dialog
            var deviceInfo = new DeviceInfo
            {
                DdFiles = _selectedFiles,
                DdRevision = DdRevision,
                DeviceName = DeviceName,
                DeviceRevision = DeviceRevision,
                DeviceType = DeviceType,
                DictionaryName = DictionaryName,
                ManufacturerId = ManufacturerIdText,
                ManufacturerName = ManufacturerNameText,
                Protocol = protocol
            };
            // IsHexadecimal tells the service how to read the numeric strings, which are passed as
            // they appear in the current format.
            deviceInfo.IsDictionary = IsDictionaryEnabled;
            deviceInfo.IsHexadecimal = SelectedNumberFormat == NumberFormat.Hexadecimal;
            // There is always at least one item here: serialNumbers is either a non-empty list or
            // null, and null yields a single row.
            var reportItems = CreateReportItems(serviceRequestId);

            // BeginInvoke only queues LaunchProgressDialog; the WaitOne in the task, not this
            // call, keeps the import from starting early.
            if (reportItems != null && reportItems.Count > 0)
                Application.Current.Dispatcher.BeginInvoke(new Action<List<ProgressReportItem>>(LaunchProgressDialog), reportItems);
            System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                // Released by LaunchProgressDialog just before its modal ShowDialog, so the import
                // runs while the dialog is open.
                _launchProgressDialogWaitHandle.WaitOne();
                // Validation runs here, after the dialog exists, so missing input is shown in the
                // dialog; the properties are read at this moment, while deviceInfo holds the
                // values captured when the command ran.
                try
                {
                    //SECTION: do import
                    if (FileList == null || !FileList.Any() || string.IsNullOrWhiteSpace(ManufacturerNameText) || string.IsNullOrWhiteSpace(ManufacturerIdText) ||
                        string.IsNullOrWhiteSpace(DeviceType) || string.IsNullOrWhiteSpace(DeviceName) || string.IsNullOrWhiteSpace(DeviceRevision) || string.IsNullOrWhiteSpace(DdRevision))
                    {
                        //do not run script if manufacturer name or id are not selected
                        _progressDialogVm.ShowMessage(MainResources.DdImportInvalidArguments);
                        // Setting 100 percent, then the row status, then showing the percentage
                        // ends the row; every outcome below finishes with the same three steps.
                        _progressDialogVm.PercentageCompletion = 100;
                        _progressDialogVm.SetReportItemToComplete(serviceRequestId.ToString(), ProgressStatus.Failed);
                        _progressDialogVm.ShowPercentageCompletion();
                        return;
                    }

                    _logger.Info($"Importing device {DeviceType}");
                    // A synchronous service call on the background thread; it writes its output
                    // under tmpPath and gets the serial number list, which is null when no
                    // registration files were found.
                    ServiceRequestResult result = _ddImportService.ImportDd(deviceInfo, tmpPath, serialNumbers);

                    _logger.Info($"Import {DeviceType} complete");

                    if (result.RequestState == ServiceRequestState.Completed)
                    {
                        
                        // Moves the files out of the temp folder; an exception rethrown from here
                        // reaches the catch below and marks the row failed.
                        var contents = await MoveContentsFromTmpDir(tmpPath);
                       
                        // Refresh failures are swallowed inside, so the row is still marked
                        // succeeded.
                        RefreshTvmListAfterImport(contents);

                        //Done with upgrade so get the progress dialog ready to close.
                        _progressDialogVm.PercentageCompletion = 100;

                        _progressDialogVm.SetReportItemToComplete(serviceRequestId.ToString(), ProgressStatus.Succeeded);
                        _progressDialogVm.ShowPercentageCompletion();
                        _successfullImport = true;
                        return;
                    }

                    //app error
                    if (result.RequestState == ServiceRequestState.NeedUserInput)
                    {
                        // NeedUserInput carries message text that is shown in the dialog; other
                        // unfinished states only log the container when it is an Exception, and
                        // both end as Failed below.
                        _progressDialogVm.ShowMessage(result.ResultContainer.ToString());
                    }
                    else
                    {
                        if (result.ResultContainer is Exception)
                            _logger.Exception((Exception)result.ResultContainer);
                    }

                    _progressDialogVm.PercentageCompletion = 100;
                    _progressDialogVm.SetReportItemToComplete(serviceRequestId.ToString(), ProgressStatus.Failed);
                    _progressDialogVm.ShowPercentageCompletion();
                }
                catch (Exception e)
                {
                    // Any exception from validation, the service or the move still completes the
                    // row as Failed, so the dialog can finish.
                    _logger.Exception(e);
                    _progressDialogVm.PercentageCompletion = 100;
                    _progressDialogVm.SetReportItemToComplete(serviceRequestId.ToString(), ProgressStatus.Failed);
                    _progressDialogVm.ShowPercentageCompletion();
                }
            });
        }

        /// <summary>
        /// Every browse starts from a cleared form with hex format and HART selected, plus a fresh
        /// _selectedFiles. Cancelling the file dialog disables import. A selection of exactly one
        /// file with extension .fdix, in any case, goes to BrowseFdi; any other selection,
        /// including several files where one is an .fdix, goes to BrowseFiles.
        /// </summary>
        private void BrowseAction()
        {
            ClearFields();
            FilePath = null;
            _selectedFiles = new List<string>();
            var userClickedOk = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; both false and null count as a cancel.
            if (userClickedOk == false || !userClickedOk.HasValue)
            {
                IsImportEnabled = false;
                return;
            }
            // browsing fdi
            if (dialog.FileNames.Count() == 1 && Path.GetExtension(dialog.FileName).ToUpper() == ".FDIX")
            {
                BrowseFdi(dialog.FileName);
                return;
            }

            //browsing dd
            BrowseFiles(dialog.FileNames);
        }

        /// <summary>
        /// Asks the service to read device data from the package and, on Completed, fills the form
        /// and file lists from the returned DeviceInfo. Protocol is assigned before the
        /// manufacturer texts because its setter reloads the lists those texts are looked up in.
        /// Values arrive under the hex format set by ClearFields, so a value failing the hex check
        /// is dropped by its setter. Import is enabled in every branch.
        /// </summary>
        private void BrowseFdi(string fileName)
        {
            var list = new List<string>();
            FilePath = Path.GetDirectoryName(fileName);
            _logger.Info("Browsing " + Path.GetFileName(fileName));
            var result = _ddImportService.GetInfoFromFdi(fileName);
            if (result.RequestState == ServiceRequestState.Completed)
            {
                var deviceInfo = (DeviceInfo)result.ResultContainer;
                DdRevision = deviceInfo.DdRevision;
                DeviceName = deviceInfo.DeviceName;
                DeviceRevision = deviceInfo.DeviceRevision;
                DeviceType = deviceInfo.DeviceType;
                Protocol = deviceInfo.Protocol == DdProtocol.Hart ? DisplayProtocol.HART : DisplayProtocol.FF;
                ManufacturerIdText = deviceInfo.ManufacturerId;
                ManufacturerNameText = deviceInfo.ManufacturerName;

                // The package's own file list replaces the empty list made in BrowseAction; only
                // the names are shown in FileList.
                _selectedFiles = deviceInfo.DdFiles;
                list.AddRange(deviceInfo.DdFiles.Select(Path.GetFileName));
                
                FileList = new List<string>(list);
                IsImportEnabled = true;
            }
            else if (result.RequestState == ServiceRequestState.NeedUserInput)
            {
                // A string result is shown as a warning owned by the main window before import is
                // enabled.
                if (result.ResultContainer is string)
                    System.Windows.MessageBox.Show(Application.Current.MainWindow, result.ResultContainer.ToString(), MainResources.Warning,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                
                IsImportEnabled = true;
            }
            else
            {
                IsImportEnabled = true;
            }
        }

        /// <summary>
        /// Files with extension .devinfo, in any case, are skipped and not passed to the service;
        /// every other file is shown by name and kept by full path. FilePath ends as the folder of
        /// the last kept file and stays null when all were skipped. The service then derives device
        /// data from the kept files, assigned in the same order as BrowseFdi, plus DictionaryName.
        /// </summary>
        private void BrowseFiles(IEnumerable<String> fileNames)
        {
            var list = new List<string>();
            foreach (var file in fileNames)
            {
                if (Path.GetExtension(file).ToUpper() == ".DEVINFO")
                {
                    continue;
                }

                list.Add(Path.GetFileName(file));
                _selectedFiles.Add(file);
                FilePath = Path.GetDirectoryName(file);
            }

            _logger.Info("Browsing from " + FilePath);
            FileList = new List<string>(list);
            var deviceInfo = _ddImportService.GetDeviceInfo(_selectedFiles);
            DdRevision = deviceInfo.DdRevision;
            DeviceName = deviceInfo.DeviceName;
            DeviceRevision = deviceInfo.DeviceRevision;
            DeviceType = deviceInfo.DeviceType;
            DictionaryName = deviceInfo.DictionaryName;
            Protocol = deviceInfo.Protocol == DdProtocol.Hart ? DisplayProtocol.HART : DisplayProtocol.FF;
            ManufacturerIdText = deviceInfo.ManufacturerId;
            ManufacturerNameText = deviceInfo.ManufacturerName;


            IsImportEnabled = true;
        }

        private void CheckNumber()
        {
            IsValueInCorrectFormat(ManufacturerIdText);
        }

        /// <summary>
        /// Finds the entry whose position equals the selected index and writes its id to the
        /// backing field, raising the notification by hand so the ManufacturerIdText setter and its
        /// name lookup do not run. An index of -1 matches nothing, and an id equal to the current
        /// text changes nothing.
        /// </summary>
        private void UpdateManufacturerId(int index)
        {
            foreach (var manufacturer in _keyedManufacturers)
            {
                if (manufacturer.Key == index)
                {
                    if (manufacturer.Value.Key != ManufacturerIdText)
                    {
                        _manufacturerIdText = manufacturer.Value.Key;
                        RaisePropertyChanged(nameof(ManufacturerIdText));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies a non-blank value into ManufacturerNameText through the backing field, which
        /// skips the id lookup; the argument passed here is the manufacturer name.
        /// </summary>
        private void UpdateManufacturerName(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }
            if (_manufacturerNameText == id)
            {
                return;
            }
            _manufacturerNameText = id;
            RaisePropertyChanged(nameof(ManufacturerNameText));
        }

        /// <summary>
        /// Linear search of Manufacturers for a key equal to the id as a string in the current
        /// format, so with keys such as "00001A" a typed "1A" finds nothing. Blank ids are ignored.
        /// The name goes into the backing field so UpdateManufacturerIdByName is not entered
        /// through the setter.
        /// </summary>
        private void UpdateManufacturerNameById(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }
            foreach (var manufacturer in Manufacturers)
            {
                if (manufacturer.Key == id)
                {
                    if (manufacturer.Value != ManufacturerNameText)
                    {
                        _manufacturerNameText = manufacturer.Value;
                        RaisePropertyChanged(nameof(ManufacturerNameText));
                        break;
                    }
                } 
            }
        }

        /// <summary>
        /// Counts manufacturers with this exact name whose id differs from the current id text, and
        /// fills the id only when that count is exactly one. If "Acme" is listed under two other
        /// ids, counter reaches 2 and the id stays as it was; if the current id is already one of
        /// Acme's ids, that entry is not counted.
        /// </summary>
        private void UpdateManufacturerIdByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            string id = null;
            int counter = 0;
            foreach (var manufacturer in Manufacturers)
            {
                if (manufacturer.Value == name && manufacturer.Key!=ManufacturerIdText)
                {
                    id = manufacturer.Key;
                    counter++;
                }
            }
            if (id != null && counter == 1)
            {
                _manufacturerIdText = id;
                RaisePropertyChanged(nameof(ManufacturerIdText));
            }
        }

        /// <summary>
        /// Converts every numeric field, all manufacturer keys and the id list between hex and
        /// decimal. The new id is computed first, and assigned last, after Manufacturers is
        /// re-keyed, so its name lookup finds the converted keys.
        /// </summary>
        private void ChangeFormat()
        {
            string manId = "";
            // _selectedNumberFormat already holds the new format, so this branch reads each
            // current value as hex, and the setters, checking against the new format, accept the
            // decimal results; "00001A" becomes "26".
            if (_selectedNumberFormat == NumberFormat.Decimal)
            {
                if (!string.IsNullOrEmpty(ManufacturerIdText))
                {
                    int manufacturerId = int.Parse(ManufacturerIdText, NumberStyles.HexNumber);
                    manId = manufacturerId.ToString();
                }
                if (!string.IsNullOrEmpty(DeviceType))
                {
                    DeviceType = int.Parse(DeviceType, NumberStyles.HexNumber).ToString();
                }
                if (!string.IsNullOrEmpty(DeviceRevision))
                {
                    DeviceRevision = int.Parse(DeviceRevision, NumberStyles.HexNumber).ToString();
                }
                if (!string.IsNullOrEmpty(DdRevision))
                {
                    DdRevision = int.Parse(DdRevision, NumberStyles.HexNumber).ToString();
                }
                if (Manufacturers != null)
                {
                    List<KeyValuePair<string,string>> newList = new List<KeyValuePair<string, string>>();
                    foreach (var manufacturer in Manufacturers)
                    {
                        newList.Add(new KeyValuePair<string, string>(int.Parse(manufacturer.Key,NumberStyles.HexNumber).ToString(), manufacturer.Value));
                    }
                    Manufacturers = new ObservableCollection<KeyValuePair<string, string>>(newList);
                }
                if (_keyedManufacturers != null)
                {
                    List<KeyValuePair<int,KeyValuePair<string,string>>> newKeyList = new List<KeyValuePair<int, KeyValuePair<string, string>>>(); ;
                    foreach (var manufacturer in _keyedManufacturers)
                    {
                        // Position numbers are kept, so an index selected in the name list still
                        // maps to the same manufacturer.
                        newKeyList.Add(new KeyValuePair<int, KeyValuePair<string, string>>(manufacturer.Key, new KeyValuePair<string, string>(int.Parse(manufacturer.Value.Key, NumberStyles.HexNumber).ToString(), manufacturer.Value.Value)));
                    }
                    _keyedManufacturers = new List<KeyValuePair<int, KeyValuePair<string, string>>>(newKeyList);
                    // The id list is rebuilt from the re-keyed entries; the name list needs no
                    // update since names are not converted.
                    ManufacturerIdList = _keyedManufacturers.Select(m => m.Value.Key).ToList();
                }
                ManufacturerIdText = manId;
                return;
            }

            // Hexadecimal branch: values are read as decimal and written as upper-case hex padded
            // to fixed widths, six digits for manufacturer ids, four for DeviceType and two for
            // both revisions. Id 26 becomes "00001A" and DeviceRevision 10 becomes "0A"; a wider
            // value is not cut, so a revision of 300 gives "12C".
            if (!string.IsNullOrEmpty(ManufacturerIdText))
            {
                manId = string.Format("{0:x6}", int.Parse(ManufacturerIdText)).ToUpper();
            }
            if (!string.IsNullOrEmpty(DeviceType))
            {
                DeviceType = string.Format("{0:x4}", int.Parse(DeviceType)).ToUpper();
            }

            if (!string.IsNullOrEmpty(DeviceRevision))
            {
                DeviceRevision = string.Format("{0:x2}", int.Parse(DeviceRevision)).ToUpper();
            }

            if (!string.IsNullOrEmpty(DdRevision))
            {
                DdRevision = string.Format("{0:x2}", int.Parse(DdRevision)).ToUpper();
            }
            if (Manufacturers!=null)
            {
                var newList = new List<KeyValuePair<string, string>>();
                foreach (var manufacturer in Manufacturers)
                {
                    newList.Add(new KeyValuePair<string, string>(string.Format("{0:x6}", int.Parse(manufacturer.Key)).ToUpper(), manufacturer.Value));
                }
                Manufacturers = new ObservableCollection<KeyValuePair<string, string>>(newList);
            }

            if (_keyedManufacturers!=null)
            {
                var newKeyList = new List<KeyValuePair<int, KeyValuePair<string, string>>>();
                foreach (var manufacturer in _keyedManufacturers)
                {
                    newKeyList.Add(new KeyValuePair<int, KeyValuePair<string, string>>(manufacturer.Key, new KeyValuePair<string, string>(string.Format("{0:x6}", int.Parse(manufacturer.Value.Key)).ToUpper(), manufacturer.Value.Value)));
                }
                _keyedManufacturers = new List<KeyValuePair<int, KeyValuePair<string, string>>>(newKeyList);
                ManufacturerIdList = _keyedManufacturers.Select(m => m.Value.Key).ToList();
            }

            ManufacturerIdText = manId;
        }

        /// <summary>
        /// Fills Manufacturers in service order, then builds the name-sorted _keyedManufacturers,
        /// ManufacturerNameList and ManufacturerIdList, numbered by counter. ToDictionary throws
        /// ArgumentException when the service returns the same id twice.
        /// </summary>
        private void UpdateManufacturers()
        {
            var fullNameList = new List<string>();
            var idList = new List<string>();
            // The lists are reloaded on every Protocol change, including the assignment in
            // ClearFields. The service gives hex ids; while Decimal is selected they are converted
            // as ChangeFormat converts them.
            IEnumerable<KeyValuePair<string, string>> manufacturers = _ddImportService.GetManufacturers(Protocol);
            if (SelectedNumberFormat == NumberFormat.Decimal)
            {
                // ToList materialises the converted pairs, which are enumerated twice below.
                manufacturers = manufacturers.Select(m => new KeyValuePair<string, string>(int.Parse(m.Key, NumberStyles.HexNumber).ToString(), m.Value)).ToList();
            }
            Manufacturers = new ObservableCollection<KeyValuePair<string, string>>(manufacturers);
            _keyedManufacturers = new List<KeyValuePair<int, KeyValuePair<string, string>>>();
            int counter = 0;
            foreach (var item in manufacturers.OrderBy(m => m.Value).ToDictionary(t => t.Key, t => t.Value))
            {
                _keyedManufacturers.Add(new KeyValuePair<int, KeyValuePair<string, string>>(counter,item));
                counter++;
                fullNameList.Add(item.Value);
                idList.Add(item.Key);
            }
            // ManufacturerNameList is sorted by name as well, and UpdateManufacturerId treats a
            // position in it as the number in _keyedManufacturers.
            ManufacturerNameList = new List<string>(new List<string>(fullNameList).OrderBy(q => q)).ToList();
            ManufacturerIdList = new List<string>(idList);
        }

        /// <summary>
        /// Null or empty always passes so fields can be blanked. With Decimal selected only ASCII
        /// digits pass; otherwise the whole string must be hex digits in either case. "1a" passes
        /// as hex, while "1G", "-5" and "1 A" fail.
        /// </summary>
        private bool IsValueInCorrectFormat(string value)
        {
            if (SelectedNumberFormat == NumberFormat.Decimal)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (!IsDigitsOnly(value))
                    {
                        return false;
                    }
                }
            }

            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (!Regex.IsMatch(value, @"\A\b[0-9a-fA-F]+\b\Z"))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Compares character codes, so only '0' to '9' count and other Unicode digits, signs and
        /// spaces fail; an empty string returns true.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Hex format is set first: a switch from Decimal converts the old values, and the Protocol
        /// assignment that follows reloads manufacturers with unconverted hex keys. Blank strings
        /// pass the format check, so each setter accepts them.
        /// </summary>
        private void ClearFields()
        {
            SelectedNumberFormat = NumberFormat.Hexadecimal;
            Protocol = DdProtocol.Hart;
            ManufacturerNameText = string.Empty;
            ManufacturerIdText = string.Empty;
            ManufacturerIdIndex = -1;
            ManufacturerNameIndex = -1;
            ManufacturerIdText = string.Empty;
            ManufacturerNameText = string.Empty;
            FileList = new List<string>();
            DeviceName = string.Empty;
            DeviceType = string.Empty;
            DdRevision = string.Empty;
            DeviceRevision = string.Empty;
        }
        //Setup the progress dialog
        private List<ProgressReportItem> CreateReportItems(Guid serviceRequestId)
        {
            // One row per registration file, named by the file name without extension, all sharing
            // the import's request id; without registration files a single row has no Unit.
            List<ProgressReportItem> reportItems = null;

            reportItems = new List<ProgressReportItem>();

            if (serialNumbers != null)
            {
                foreach (var num in serialNumbers)
                {
                    var reportItem = new ProgressReportItem();
                    reportItem.Id = serviceRequestId.ToString();
                    reportItem.Status = ProgressStatus.NotStarted;
                    reportItem.Unit = Path.GetFileNameWithoutExtension(num);
                    reportItem.ContentType = EnumDescriptor.GetDescription(Content.Dd);
                    reportItem.Name = DeviceName;
                    reportItems.Add(reportItem);
                }
            }
            else
            {
                var reportItem = new ProgressReportItem();
                reportItem.Id = serviceRequestId.ToString();
                reportItem.Status = ProgressStatus.NotStarted;
                reportItem.ContentType = EnumDescriptor.GetDescription(Content.Dd);
                reportItem.Name = DeviceName;
                reportItems.Add(reportItem);
            }

            return reportItems;
        }

        //bring up progress dialog
        private void LaunchProgressDialog(List<ProgressReportItem> reportItems)
        {
            // Runs on the UI thread through the dispatcher; the view model must exist before Set
            // releases the import task, which uses it straight away.
            _progressDialog = new CustomUserControls.ProgressReportDialog();
            _progressDialogVm = new ProgressReportDialogViewModel(reportItems,
                OnProgressReportDialogClose);
            _progressDialogVm.OnCancelButtonClicked += OnProgressReportDialogCancel;
            _progressDialogVm.OnCompletion += ProgressReport_OnCompletion;

            _progressDialog.DataContext = _progressDialogVm;
            _progressDialog.Owner = ApplicationHandler.ParentWindow;
            _progressDialogVm.Title = UpgradeStudioResources.ImportingTitle;
            // The plural description is used only when there is more than one row.
            if (reportItems.Count > 1)
            {
                _progressDialogVm.ProgressDescription = string.Format(UpgradeStudioResources.ImportingMany, 
                    _progressDialogVm.ReportItems.Count);
            }
            else
            {
                _progressDialogVm.ProgressDescription = string.Format(UpgradeStudioResources.ImportingSingle,
                        _progressDialogVm.ReportItems.Count);
            }
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Visible);
            // Set comes before ShowDialog because ShowDialog blocks until the dialog closes; in
            // the other order the import would wait for the dialog to be closed.
            _launchProgressDialogWaitHandle.Set();
            _progressDialog.ShowDialog();
        }

        //If Cancel button on progress dialog clicked
        private void OnProgressReportDialogCancel()
        {
            // The running import is not stopped; the user is only told it cannot be cancelled.
            System.Windows.MessageBox.Show(UpgradeStudioResources.MsgBoxUnableToCancelOperationUpgradeStudio);
        }

        //Handle Dependency progress dialog window update if all the selected DDs was sucessfully imported
        private void ProgressReport_OnCompletion(int successCount)
        {
            // The view model is null before the first launch and after CloseDialog, so the update
            // is skipped then.
            if (_progressDialogVm != null)
            {
                // Zero or one success uses the single-import text.
                if (successCount > 1)
                {
                    _progressDialogVm.ProgressStatus = string.Format(UpgradeStudioResources.ImportManyComplete, successCount, _progressDialogVm.ReportItems.Count);
                }
                else
                {
                    _progressDialogVm.ProgressStatus = string.Format(UpgradeStudioResources.ImportComplete, successCount);
                }
                _progressDialogVm.ProgressDescription = string.Empty;
            }
        }

        private void OnProgressReportDialogClose()
        {
            // Queued on the dispatcher so the window close and navigation run on the UI thread
            // whatever thread raised the close.
            Application.Current.Dispatcher.BeginInvoke(new Action(CloseDialog));
        }

        private void CloseDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.Close();
            }
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Collapsed);

            // Reset makes the next import wait for its own dialog instead of running on the old
            // signal.
            _launchProgressDialogWaitHandle.Reset();
            _progressDialog = null;
            _progressDialogVm = null;
            // Closes the modal import window and returns to the previous view.
            CloseAction(_navigationManager.CurrentModalWindow);
        }

        /// <summary>
        /// Runs on a pool thread when no registration files were found. The active window is
        /// fetched synchronously on the dispatcher to own the dialog; with none active the
        /// placeholder object fails the IWin32Window cast and the dialog opens without owner. OK
        /// stores the chosen folder with a trailing backslash; cancel hides the main panel and
        /// shows a message.
        /// </summary>
        private void ShowImportDialog()
        {
            var userInput = false;

            object win32MainWindow = new object();
            Application.Current.Dispatcher.Invoke(() =>
            {
                WindowCollection windows = Application.Current.Windows;
                foreach (Window w in windows)
                {
                    if (w.IsActive)
                    {
                        win32MainWindow = w.GetIWin32Window();
                    }
                }
            });

            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                var folderBrowserDialog = new FolderBrowserDialog
                {
                    Description = MainResources.DdImportTargetUnavailable,
                    RootFolder = Environment.SpecialFolder.MyComputer,
                    ShowNewFolderButton = false
                };
                var result = folderBrowserDialog.ShowDialog(win32MainWindow as IWin32Window);
                if (result == DialogResult.OK)
                {
                    userInput = true;
                    _userInPath = folderBrowserDialog.SelectedPath + "\\";
                }
                else
                {
                    MainPanelVisibility = Visibility.Collapsed;
                    GenericPanelVisibility = Visibility.Visible;
                    GenericMessagePlaceholder = MainResources.ChooseValidLocation;
                }
            });

            // Windows Forms dialogs need a single-threaded apartment, which must be set before
            // Start; Join then holds the pool thread until the dialog closes.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        /// <summary>
        /// Returns to the Update view when that was the last view, otherwise to AddContent, and
        /// clears the success flag.
        /// </summary>
        private void GotoPreviousPage()
        {
            _navigationManager.GotoView(_navigationManager.LastView == ViewType.Update
                ? _navigationManager.LastView
                : ViewType.AddContent);
            _successfullImport = false;
        }

        /// <summary>
        /// Runs the orchestrator use case "EuCheckLocalRepo" on the temp folder with a new request
        /// id and a token that is never cancelled. On Completed with a result, each content is
        /// copied into the content folder named after the serial number resolved from its target
        /// platform, the source is deleted and Location points to the copy. One failing item is
        /// logged and skipped, so the list holds only moved items; other outcomes return an empty
        /// list.
        /// </summary>
        private async Task<List<IContent>> MoveContentsFromTmpDir(string tmpPath)
        {
            List<IContent> contents = new List<IContent>();
            
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();

                var serviceRequestSpecifier = new ServiceRequestSpecifier
                {
                    ServiceRequestId = Guid.NewGuid(),
                    PlatformId = string.Empty,
                    UseCaseWorkItem = "EuCheckLocalRepo",
                    UserAccount = _loggedUserAccount,
                    ServiceRequestPayload = tmpPath
                };

                var result = await _orchestratorService.ExecuteOrchestratorAsync(
                serviceRequestSpecifier, cancellationTokenSource.Token, new Progress<ServiceRequestProgressResult>(ReportOrchestratorProgress));

                if (result.RequestState == ServiceRequestState.Completed && result.ResultContainer != null)
                {
                    
                    var list = (List<IContent>)result.ResultContainer;
                    foreach (var content in list)
                    {
                        try
                        {
                            var targetSerialNumber = IpsDataResolver.ResolveToSerialNumber(content.TargetPlatform);
                            var contentFolder = Path.Combine(Velledex.InPlant.Application.Fred.Common.Helpers.ApplicationConstants.Repositories.IpsContentFolder, targetSerialNumber);
                            var targetPath = Path.Combine(contentFolder, Path.GetFileName(content.Location));
                            if (!Directory.Exists(contentFolder))
                            {
                                Directory.CreateDirectory(contentFolder);
                            }

                            FileHelper.Copy(content.Location, targetPath, true); //overwrite if it is differing version of DeviceInfo
                            // Deleting only after the copy means a failed copy leaves the source
                            // in the temp folder.
                            FileHelper.Delete(content.Location);
                            content.Location = targetPath;
                            contents.Add(content);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex.Message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A failed request or result reaches the import, which then reports it as failed.
                _logger.Info(ex.Message);
                throw;
            }
            return contents;
        }

        /// <summary>
        /// Progress reports from the orchestrator are received and discarded.
        /// </summary>
        private void ReportOrchestratorProgress(ServiceRequestProgressResult obj)
        {
        }
    }
}
