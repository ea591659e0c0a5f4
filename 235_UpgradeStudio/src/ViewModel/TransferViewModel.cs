/*
 * Backs a view for sending files to a selected Trex unit through an IFileTransferService and
 * showing the outcome in a progress report dialog. Operators from the service are split into those
 * that need user input, such as a PDF path chosen with the browse command, and those that don't.
 * The transfer command runs the work on a background task. That task queues the dialog's creation
 * on the UI dispatcher and blocks on a ManualResetEvent until the dialog view model exists.
 * Service progress events and the dialog's completion and close callbacks then update or tear down
 * that shared dialog state, and closing resets the event for the next transfer.
 */
namespace UpgradeStudio.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using Velledex.InPlant.Application.Fred.Common.Interfaces;
    using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
    using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
    using Velledex.InPlant.Application.Fred.CustomUserControls;
    using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;
    using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
    using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
    using Velledex.InPlant.Application.Fred.LanguageResources;

    using Microsoft.Win32;

    using UpgradeStudio.Managers;
    using UpgradeStudio.Model;
    using UpgradeStudio.Properties;

    public class TransferViewModel : ViewModelBase, IListContentViewModel
    {
        private readonly IFileTransferService _fileTransferService;
        private ObservableCollection<TransferOperatorModel> _operators;

        private double progressValue;

        /// <summary>
        /// Unsignaled until LaunchProgressDialog has created _progressDialogVm. TransferAction
        /// waits on it, and CloseDialog resets it so the next transfer waits for its own dialog.
        /// </summary>
        private ManualResetEvent _launchProgressDialogWaitHandle;

        private CustomUserControls.ProgressReportDialog _progressDialog;

        /// <summary>
        /// Shared between the UI thread and the background transfer task. It is null while no
        /// dialog is open, which the progress and completion handlers check before writing to it.
        /// </summary>
        private ProgressReportDialogViewModel _progressDialogVm;

        private Log4NetLogging _logger;

        private ObservableCollection<TransferOperatorModel> _userOperators;

        /// <summary>
        /// The operator being browsed for or transferred; BrowseAction and TransferAction both
        /// overwrite it from their command parameter.
        /// </summary>
        public TransferOperatorModel TransferItem { get; set; }

        /// <summary>
        /// Shown until HandleTrexSelection replaces it with the first selected unit's name.
        /// </summary>
        private string _formHeader = "Please select a Trex unit";

        private ObservableCollection<TrexViewModel> _selectedTrexes =
            new ObservableCollection<TrexViewModel>();

        private TrexViewModel _selectedTrex;

        /// <summary>
        /// Created once in the constructor and reused, so each browse opens with the same PDF-only
        /// filter and single selection.
        /// </summary>
        private OpenFileDialog dialog;

        /// <summary>
        /// Gets or sets the SelectedTrex, currently selected Trex [host name will change].
        /// </summary>
        public TrexViewModel SelectedTrex
        {
            get 
            { 
                return _selectedTrex; 
            }

            set 
            { 
                _selectedTrex = value; 
            }
        }

        public ObservableCollection<TrexViewModel> SelectedTrexes
        {
            get { return _selectedTrexes; }
            set { _selectedTrexes = value; }
        }

        public ObservableCollection<TransferOperatorModel> UserOperators
        {
            get { return _userOperators; }
            set
            {
                _userOperators = value;
                RaisePropertyChanged("UserOperators");
            }
        }

        private bool _transferEnabled;
        private IPlatformManager _platformManager;

        /// <summary>
        /// Follows the selected unit's connection state; it is set on selection and whenever the
        /// platform manager reports connection changes.
        /// </summary>
        public bool TransferEnabled
        {
            get
            {
                return _transferEnabled;
            }

            set
            {
                _transferEnabled = value;
                RaisePropertyChanged("TransferEnabled");
            }
        }

        /// <summary>
        /// Operators that need no user input; the setter is private because DoRefreshOperators
        /// replaces the whole collection.
        /// </summary>
        public ObservableCollection<TransferOperatorModel> Operators 
        { 
            get
            {
                return _operators;
            }

            private set
            {
                _operators = value;
                RaisePropertyChanged("Operators");
            }
        }

        public string FormHeader
        {
            get
            {
                return _formHeader;
            }

            set
            {
                _formHeader = value;
                RaisePropertyChanged("FormHeader");
            }    
        }

        public ICommand RefreshPluginsCommand { get; private set; }

        public ICommand BrowseCommand { get; private set; }

        public ICommand TransferCommand { get; private set; }
        /// <summary>
        /// Intialize TransferViewModel
        /// </summary>
        /// <param name="fileTransferService">IFileTransferService instance</param>
        public TransferViewModel(IFileTransferService fileTransferService, IPlatformManager platformManager)
        {
            if (fileTransferService == null)
            {
                throw new ArgumentNullException("fileTransferService");
            }
            _fileTransferService = fileTransferService;
            // Subscribed before any transfer so service progress can reach the dialog;
            // OnProgressReported ignores reports while no dialog exists.
            _fileTransferService.OnProgressReported += OnProgressReported;

            this.TransferCommand = new RelayCommand<object>(AysncTransferAction);
            this.BrowseCommand = new RelayCommand<object>(BrowseAction);
            this.RefreshPluginsCommand = new RelayCommand(DoRefreshOperators);

            this.Operators = new ObservableCollection<TransferOperatorModel>();
            _launchProgressDialogWaitHandle = new ManualResetEvent(false);

            _logger = new Log4NetLogging(typeof(TransferViewModel));
            _platformManager = platformManager;
            platformManager.ConnectedPlatformsListChanged += OnPlatformManager_ConnectedPlatformsListChanged;
            DoRefreshPlatforms();
            // Loads both operator lists up front, before any unit is selected.
            DoRefreshOperators();

			this.dialog = new OpenFileDialog
            {
                Filter = "Pdf files (*.pdf)|*.pdf",
                Multiselect = false,
                RestoreDirectory = true
            };
        }

        void OnPlatformManager_ConnectedPlatformsListChanged(IList<IPlatform> newlyConnectedPlatforms, IList<IPlatform> disconnectedPlatforms)
        {
            // The arguments are ignored and the selected unit's PlatformIsConnected is re-read.
            // With no selection, TransferEnabled keeps its value.
            if (this.SelectedTrex != null)
            {
                TransferEnabled = this.SelectedTrex.PlatformIsConnected;
            }
        }

        /// <summary>
        /// Action to handle of type void to do Asynchronous Transfer Action.
        /// </summary>
        /// <param name="obj">Object as parameter.</param>
        private void AysncTransferAction(object obj)
        {
            // Does nothing when no unit is selected or the selected unit is disconnected.
            if (this.SelectedTrex != null && this.SelectedTrex.PlatformIsConnected) 
            {
                // Runs on a thread-pool thread because TransferAction blocks on the wait handle
                // until the UI thread has built the dialog. Blocking the UI thread there would
                // stop the dialog from ever being created. The returned task is not observed.
                Task.Factory.StartNew(() => this.TransferAction(obj));
            }
        }

        private void BrowseAction(object item)
        {
            // The command parameter must be a TransferOperatorModel, or the cast throws.
            this.TransferItem = (TransferOperatorModel)item;

            bool? result = this.dialog.ShowDialog();

            // Only OK copies the path into Text; cancelling leaves any earlier choice in place.
            if (result == true)
            {
                this.TransferItem.Text = this.dialog.FileName;
            }
        }

        private async Task TransferAction(object item)
        {
            this.TransferItem = (TransferOperatorModel)item;

            // One GUID ties the single report item to the later SetReportItemToComplete calls.
            Guid batchID = Guid.NewGuid();

            List<ProgressReportItem> reportItems = this.CreateReportItems(batchID);
            if (reportItems != null && reportItems.Count > 0)
            {
                // BeginInvoke returns at once; the dialog is created later on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new Action<List<ProgressReportItem>>(LaunchProgressDialog), reportItems);
            }

            // Blocks until LaunchProgressDialog sets the event, so _progressDialogVm is non-null
            // below. CreateReportItems always returns one item, so the dialog is always queued.
            _launchProgressDialogWaitHandle.WaitOne();

            try
            {
                // An operator that needs input but has a blank path fails before any service call.
                // The invalid-argument message is shown and the item is marked as an error.
                if (this.TransferItem.HasUserInput && string.IsNullOrWhiteSpace(this.TransferItem.Text))
                {
                    _progressDialogVm.ShowMessage(Velledex.InPlant.Application.Fred.LanguageResources.MainResources.PdfImportInvalidArguments);
                    _progressDialogVm.PercentageCompletion = 100;
                    _progressDialogVm.SetReportItemToComplete(batchID.ToString(), ProgressStatus.Error);
                    _progressDialogVm.ShowPercentageCompletion();
                    return;
                }
                _logger.Info("Tranferring " + this.TransferItem.DisplayName);

                ServiceRequestResult serviceRequestResult = new ServiceRequestResult();

                // Builds a TransferOperator from the model's Id, Destination, DisplayName and Text
                // and sends it for the selected unit's model Id. Progress arrives meanwhile
                // through OnProgressReported.
                Velledex.InPlant.Common.Status.Status result = await _fileTransferService.Process(new TransferOperator(this.TransferItem.Id, this.TransferItem.Destination, this.TransferItem.DisplayName, this.TransferItem.Text), this.SelectedTrex.Model.Id, null);

                _logger.Info("Transfer " + this.TransferItem.DisplayName + " complete");
                // Both outcomes push completion to 100 and close out the batch's report item,
                // differing only in status and in the error message.
                if (result.IsSuccessful)
                {
                    _progressDialogVm.PercentageCompletion = 100;
                    _progressDialogVm.SetReportItemToComplete(batchID.ToString(), ProgressStatus.Completed);
                    _progressDialogVm.ShowPercentageCompletion();
                }
                else
                {
                    if (serviceRequestResult.ResultContainer is Exception)
                    {
                        _logger.Exception((Exception)serviceRequestResult.ResultContainer);
                    }
                    _progressDialogVm.ShowMessage(UpgradeStudioResources.FileTransferProgressError);
                    _progressDialogVm.PercentageCompletion = 100;
                    _progressDialogVm.SetReportItemToComplete(batchID.ToString(), ProgressStatus.Error);
                    _progressDialogVm.ShowPercentageCompletion();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service call or the dialog view model are logged and
                // reported as an error status, with no message shown.
                _logger.Exception(ex);
                _progressDialogVm.PercentageCompletion = 100;
                _progressDialogVm.SetReportItemToComplete(batchID.ToString(), ProgressStatus.Error);
                _progressDialogVm.ShowPercentageCompletion();
            }
        }

        public void HandleTrexSelection(IList trexViewModels)
        {
            try
            {
                // Cleared on every call, so a null or empty list leaves no selected units while
                // SelectedTrex, FormHeader and TransferEnabled keep their previous values.
                SelectedTrexes.Clear();
                if (trexViewModels != null && trexViewModels.Count > 0)
                {
                    // The first element becomes SelectedTrex even if it is null, in which case
                    // operators are not refreshed below.
                    SelectedTrex = (TrexViewModel)trexViewModels[0];
                    foreach (TrexViewModel trexModel in trexViewModels)
                    {
                        if (trexModel != null)
                        {
                            SelectedTrexes.Add(trexModel);
                            trexModel.IsSelected = true;
                            // Always reads the first added unit, so after the loop the header
                            // names the first non-null selection.
                            FormHeader = SelectedTrexes[0].Model.Name + " " + MainResources.TrexUnitSelected;
                        }
                    }
                    if (this.SelectedTrex != null)
                    {
                        this.DoRefreshOperators();
                        TransferEnabled = SelectedTrex.PlatformIsConnected;
                    }
                }
            }
            catch (Exception)
            {
               // Any exception, such as an element that is not a TrexViewModel, is swallowed and
               // logged at Info level, which can leave the selection partly applied.
               _logger.Info("Error handling Trex selection");
            }
        }

        /// <summary>
        /// Refresh platforms
        /// </summary>
        private void DoRefreshPlatforms()
        {
        }

        /// <summary>
        /// Refresh Transfer operators
        /// </summary>
        private void DoRefreshOperators()
        {
            // Enumerated twice below, and each pass builds its own model instances.
            IEnumerable<TransferOperator> serviceList = _fileTransferService.GetOperators();
            ObservableCollection<TransferOperatorModel> simpleList = new ObservableCollection<TransferOperatorModel>();
            ObservableCollection<TransferOperatorModel> directList = new ObservableCollection<TransferOperatorModel>();
            TransferOperatorModel operatorModel;
            // The first pass keeps operators that need user input.
            foreach (TransferOperator transferOperator in serviceList)
            {
                operatorModel = new TransferOperatorModel(transferOperator);
                if (operatorModel.HasUserInput)
                {
                    directList.Add(operatorModel);
                }
            }
            // Each assignment replaces the whole collection and raises a change notification, so
            // the view binds to fresh model instances.
            UserOperators = directList;


            // The second pass keeps the remaining operators, so each operator ends up in one of
            // the two lists.
            foreach (TransferOperator transferOperator in serviceList)
            {
                operatorModel = new TransferOperatorModel(transferOperator);
                if (!operatorModel.HasUserInput)
                {
                    simpleList.Add(operatorModel);
                }
            }

            Operators = simpleList;
        }



        /// <summary>
        /// Create Report items for the Progress Dialog.
        /// </summary>
        /// <param name="serviceRequestId">The ID for this batch of service Requests.</param>
        private List<ProgressReportItem> CreateReportItems(Guid serviceRequestId)
        {
            List<ProgressReportItem> reportItems = null;

            reportItems = new List<ProgressReportItem>();
            ProgressReportItem reportItem = new ProgressReportItem();
            string name = this.TransferItem.DisplayName;
            // For a PDF destination (case-insensitive match) with a chosen file, the report shows
            // the file name; for example, Text "C:\docs\guide.pdf" gives "guide.pdf". Otherwise
            // the report shows the operator's DisplayName.
            if(this.TransferItem.Destination.ToLower().Contains("pdf") && !string.IsNullOrEmpty(this.TransferItem.Text))
            {
                name = System.IO.Path.GetFileName(this.TransferItem.Text);
            }

            reportItem.Id = serviceRequestId.ToString();
            reportItem.Status = ProgressStatus.Pending;
            reportItem.Name = name;
            // Requires SelectedTrex; AysncTransferAction only starts a transfer when one is set.
            reportItem.Unit = SelectedTrex.Model.Name;
                
            reportItems.Add(reportItem);

            return reportItems;
        }

        private void LaunchProgressDialog(List<ProgressReportItem> reportItems)
        {
            _progressDialog = new CustomUserControls.ProgressReportDialog();
            _progressDialogVm = new ProgressReportDialogViewModel(reportItems, OnProgressReportDialogClose);
            _progressDialogVm.OnCancelButtonClicked += OnProgressReportDialogCancel;
            _progressDialogVm.OnCompletion += ProgressReport_OnCompletion;
            _progressDialog.DataContext = _progressDialogVm;
            _progressDialog.Owner = ApplicationHandler.ParentWindow;
            _progressDialogVm.ContentDetailVisibility = System.Windows.Visibility.Collapsed;
            _progressDialogVm.Title = UpgradeStudioResources.FileTransferProgressTitle;
            // The description's format receives the item count, which is 1 for every transfer
            // here.
            _progressDialogVm.ProgressDescription = string.Format(UpgradeStudioResources.FileTransferProgressDescription, _progressDialogVm.ReportItems.Count);
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Visible);
            // Signalled before Show so the waiting transfer task can resume as soon as the view
            // model exists.
            _launchProgressDialogWaitHandle.Set();
            _progressDialog.Show();
        }

        private void OnProgressReportDialogCancel()
        {
            // The cancel button only shows a message; the transfer itself keeps running.
            MessageBox.Show(UpgradeStudioResources.MsgBoxUnableToCancelOperationUpgradeStudio);
        }

        private void ProgressReport_OnCompletion(int successCount)
        {
            if (_progressDialogVm != null)
            {
                // Guarded because the dialog may already have been closed and its view model
                // cleared.
                _progressDialogVm.ProgressStatus = string.Format(UpgradeStudioResources.FileTransferProgressComplete, successCount);
                _progressDialogVm.ProgressDescription = string.Empty;
            }
        }

        private void OnProgressReportDialogClose()
        {
            // Queues CloseDialog on the UI dispatcher so the window is closed on its own thread,
            // whatever thread raises the callback.
            Application.Current.Dispatcher.BeginInvoke(new Action(CloseDialog));
        }

        private void CloseDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.Close();
            }
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Collapsed);
            // Resetting makes the next TransferAction wait for its own dialog rather than pass
            // straight through.
            _launchProgressDialogWaitHandle.Reset();
            _progressDialog = null;
            // Clearing the view model makes OnProgressReported and ProgressReport_OnCompletion
            // ignore late events.
            _progressDialogVm = null;
        }

        private void OnProgressReported(object sender, TransferResult progressResult)
        {
            if (_progressDialogVm != null)
            {
                // TotalProgress is passed straight through as the dialog's percentage.
                _progressDialogVm.PercentageCompletion = progressResult.TotalProgress;

            }
        }
    }
}
