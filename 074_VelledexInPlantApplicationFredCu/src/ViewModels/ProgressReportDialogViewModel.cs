/*
 * Drives a WPF progress dialog for a batch of report items: callers mark items started or
 * finished, and the view model recomputes a percentage, decides when every item is done, then
 * enables OK, picks a result icon and colour and raises OnCompletion with the success count. An
 * optional acknowledgement step counts as one extra unit of progress and holds OK back until
 * AcknowledgeCompletion is called. Button commands run their handlers on thread-pool tasks, and
 * the OK path hands the close handler to the UI dispatcher at most once. A separate 10-second
 * timer can replace the percentage text with a countdown of remaining time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Timers;
using GalaSoft.MvvmLight;
using Velledex.InPlant.Application.Fred.LanguageResources;
using System.Windows.Media;

namespace Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels
{
    /// <summary>
    /// Class for ProgressReportDialog ViewModel
    /// </summary>
    public class ProgressReportDialogViewModel : ViewModelBase
    {
        #region events
        /// <summary>
        /// Event for OnOkButtonClicked
        /// </summary>
        public event Action OnOkButtonClicked;

        /// <summary>
        /// Event for OnCancelButtonClicked
        /// </summary>
        public event Action OnCancelButtonClicked;

        /// <summary>
        /// Event for OnDialogClosed
        /// </summary>
        public event Action OnDialogClosed;

        /// <summary>
        /// Event OnCompletion
        /// </summary>
        public event Action<int> OnCompletion;
        #endregion events

        #region Properties
        /// <summary>
        /// Visibility for Content Detail
        /// </summary>
        public Visibility ContentDetailVisibility
        {
            get
            {
                return _contentDetailVisibility;
            }
            set
            {
                // Unlike the other properties here, this setter also raises PropertyChanging
                // before it stores the value.
                RaisePropertyChanging("ContentDetailVisibility");
                _contentDetailVisibility = value;
                RaisePropertyChanged("ContentDetailVisibility");
            }
        }

        /// <summary>
        /// Icon Property
        /// </summary>
        public string Icon
        {
            get
            {
                return _icon;
            }
            // Only VerifyReportCompletion assigns this, from the item results, so the overall icon
            // stays null until a completion check sets it.
            private set
            {
                _icon = value;
                RaisePropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Dialog Description
        /// </summary>
        public string DetailsDescription
        {
            get
            {
                return _detailsDescription;
            }
            set
            {
                _detailsDescription = value;
                RaisePropertyChanged("DetailsDescription");
            }
        }

        /// <summary>
        /// Dialog IsDetailsVisible
        /// </summary>
        public bool IsDetailsVisible
        {
            get
            {
                return _isDetailsVisible;
            }
            // Setting this directly does not resize the dialog; ShowDetails changes the height and
            // the label together with it.
            set
            {
                _isDetailsVisible = value;
                RaisePropertyChanged("IsDetailsVisible");
            }
        }

        /// <summary>
        /// Dialog ProgressDescription
        /// </summary>
        public string ProgressDescription
        {
            get
            {
                return _progDesc;
            }
            set
            {
                _progDesc = value;
                RaisePropertyChanged("ProgressDescription");
            }
        }

        /// <summary>
        /// Percentage Completion Property
        /// </summary>
        public double PercentageCompletion
        {
            get
            {
                return _percComp;
            }
            // RefreshProgress overwrites this while AutoComputePercentageCompletion is true, so a
            // value set from outside lasts only until the next refresh.
            set
            {
                _percComp = value;
                RaisePropertyChanged("PercentageCompletion");
            }
        }

        /// <summary>
        /// Progress status Property
        /// </summary>
        public string ProgressStatus
        {
            // This string property has the same name as the enum, so code inside this class
            // reaches the enum through CustomUserControls.ProgressStatus.
            get
            {
                return _progStatus;
            }
            set
            {
                _progStatus = value;
                RaisePropertyChanged("ProgressStatus");
            }
        }

        /// <summary>
        /// Dialog Title
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }


        /// <summary>
        /// Dialog height
        /// </summary>
        public double DialogHeight
        {
            get
            {
                return _dialogHeight;
            }
            // The constructor sets 260, and ShowDetails then moves it up or down by 180; no other
            // code here changes it.
            private set
            {
                _dialogHeight = value;
                RaisePropertyChanged("DialogHeight");
            }
        }

        /// <summary>
        /// Dialog Ok Enabled
        /// </summary>
        public bool IsOkEnabled
        {
            get
            {
                return _isOkEnabled;
            }
            // CloseAsOk reads this flag to decide whether a window close is accepted, so enabling
            // OK also allows the dialog to close.
            private set
            {
                _isOkEnabled = value;
                RaisePropertyChanged("IsOkEnabled");
            }
        }

        /// <summary>
        /// Dialog Cancel Enabled
        /// </summary>
        public bool IsCancelEnabled
        {
            get
            {
                return _isCancelEnabled;
            }
            private set
            {
                _isCancelEnabled = value;
                RaisePropertyChanged("IsCancelEnabled");
            }
        }

        /// <summary>
        /// TrexId Property
        /// </summary>
        public string TrexId
        {
            get
            {
                return _trexId;
            }
            set
            {
                _trexId = value;
                RaisePropertyChanged("TrexId");
            }
        }

        /// <summary>
        /// NeedsCompletionAcknowledgement Property
        /// </summary>
        public bool NeedsCompletionAcknowledgement
        {
            // When true, finishing every item neither enables OK nor sets the icon, and the
            // percentage keeps one extra unit open until AcknowledgeCompletion. The checks read it
            // on each update, so it should be set before items complete.
            get;
            set;
        }

        /// <summary>
        /// AutoComputePercentageCompletion Property
        /// </summary>
        public bool AutoComputePercentageCompletion
        {
            // The constructor turns this on; when it is false, RefreshProgress does nothing, so
            // item updates change neither PercentageCompletion nor the percent text.
            get;
            set;
        }

        /// <summary>
        /// IsProcessDetailsVisible Property
        /// </summary>
        public bool IsProcessDetailsVisible
        {
            get
            {
                return _isProcessDetailsVisible;
            }
            // VerifyReportCompletion hides this panel only when an OnCompletion handler is
            // attached.
            set
            {
                _isProcessDetailsVisible = value;
                RaisePropertyChanged("IsProcessDetailsVisible");
            }
        }

        /// <summary>
        /// ProcessDetailsDescription Property
        /// </summary>
        public string ProcessDetailsDescription
        {
            get
            {
                return _processingDetailsDesc;
            }
            // Written from several places: the start and end methods, the percent text in
            // ShowPercentageCompletion and the countdown text from the timer thread. Whichever
            // writes last wins.
            set
            {
                _processingDetailsDesc = value;
                RaisePropertyChanged("ProcessDetailsDescription");
            }
        }

        /// <summary>
        /// IsProgressMessageVisible Property
        /// </summary>
        public bool IsProgressMessageVisible
        {
            get
            {
                return _isProgressMessageVisible;
            }
            set
            {
                _isProgressMessageVisible = value;
                RaisePropertyChanged("IsProgressMessageVisible");
            }
        }

        /// <summary>
        /// IsProgressStatusVisible Property
        /// </summary>
        public bool IsProgressStatusVisible
        {
            get
            {
                return _isProgressStatusVisible;
            }
            set
            {
                _isProgressStatusVisible = value;
                RaisePropertyChanged("IsProgressStatusVisible");
            }
        }

        /// <summary>
        /// ProgressMessage Property
        /// </summary>
        public string ProgressMessage
        {
            get
            {
                return _progressMessage;
            }
            set
            {
                _progressMessage = value;
                RaisePropertyChanged("ProgressMessage");
            }
        }

        /// <summary>
        /// ProgressForeground Property
        /// </summary>
        public System.Windows.Media.Brush ProgressForeground
        {
            get
            {
                return _progressForeground;
            }
            // After construction, each change made inside this class is posted through the UI
            // dispatcher, so the colours appear later and in the order they were posted.
            set
            {
                _progressForeground = value;
                RaisePropertyChanged("ProgressForeground");
            }
        }

        /// <summary>
        /// ReportItems Property
        /// </summary>
        public ObservableCollection<ProgressReportItem> ReportItems { get; private set; }

        #endregion Properties

        #region Command Properties

        /// <summary>
        /// Ok Command Property
        /// </summary>
        public RelayCommand OkCommand { get; set; }

        /// <summary>
        /// Cancel Command Property
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Details Command Property
        /// </summary>
        public RelayCommand DetailsCommand { get; private set; }

        /// <summary>
        /// Close Command Property
        /// </summary>
        public RelayCommand CloseCommand { get; private set; }
        #endregion

        #region fields
        /// <summary>
        /// Each colour is six hex digits, which GetForeground reads as three two-digit pairs for
        /// red, green and blue.
        /// </summary>
        private const string GREEN_COLOR = "217346";
        private const string YELLOW_COLOR = "D9CA27";
        private const string RED_COLOR = "B81F05";

        private string _progDesc;
        private string _progStatus;
        private double _percComp;
        private bool _isDetailsVisible;
        private string _detailsDescription;
        private string _title;
        private bool _isOkEnabled;
        private bool _isCancelEnabled;
        private string _icon;
        /// <summary>
        /// ExecuteOkCommand takes and clears this atomically, so the handler runs at most once per
        /// view model.
        /// </summary>
        private Action CloseHandler;
        private string _trexId;
        /// <summary>
        /// Only AcknowledgeCompletion sets this, and nothing clears it; once set, it adds the
        /// acknowledgement unit to the done count.
        /// </summary>
        private bool _hasAcknowledge;
        private string _processingDetailsDesc;
        /// <summary>
        /// ShowProcessingTime writes this on the caller's thread, and each timer tick lowers it by
        /// 10 seconds.
        /// </summary>
        private TimeSpan _remainingProcessingTime;
        /// <summary>
        /// This is set when a timer is created, and neither HideProcessingTime nor Dispose clears
        /// it, so only the first RunProcessingTimeCountDown call starts a timer.
        /// </summary>
        private bool _timerRunning;
        private System.Timers.Timer _timer;
        private string _progressMessage;
        private bool _isProgressMessageVisible;
        private System.Windows.Media.Brush _progressForeground;
        private Visibility _contentDetailVisibility;

        /// <summary>
        /// Serializes RefreshProgress so concurrent status updates compute and publish one
        /// percentage at a time; VerifyReportCompletion runs outside this lock.
        /// </summary>
        private object _lockReportDialog = new object();
        /// <summary>
        /// The constructor replaces this 205 with 260 before any binding can read it.
        /// </summary>
        private double _dialogHeight = 205;
        private bool _isProcessDetailsVisible = true;
        private object _timerLock = new object();
        /// <summary>
        /// While true, each refresh rewrites ProcessDetailsDescription with the percent text;
        /// ShowProcessingTime clears it so the countdown text is not overwritten.
        /// </summary>
        private bool _isShowPercentageAsProcessingDescription = true;
        private bool _isProgressStatusVisible = true;
        #endregion

        #region .ctor
        /// <summary>
        /// Constructor Injection.
        /// </summary>
        public ProgressReportDialogViewModel(IList<ProgressReportItem> reportItems, Action closeHandler)
        {
            // Sets the close handler
            this.CloseHandler = closeHandler;

            // Initialize Relay Commands.
            this.InitializeRelayCommands();

            // Initialize list.
            this.InitializeList(reportItems);
            this.DetailsDescription = MainResources.ProgressShowDetails;
            this.DialogHeight = 260;
            // Commands and the list are built first; after that the initial state is OK off,
            // Cancel on, automatic percentage on and a green progress colour.
            this.IsOkEnabled = false;
            this.IsCancelEnabled = true;
            AutoComputePercentageCompletion = true;
            ProgressForeground = GetForeground(Foreground.Green);
        }

        /// <summary>
        /// sets the initial list
        /// </summary>
        /// <param name="reportItems">list of report items</param>
        private void InitializeList(IList<ProgressReportItem> reportItems)
        {
            // The collection is created only here, and later PopulateList calls refill this same
            // instance, so bindings to ReportItems stay attached.
            this.ReportItems = new ObservableCollection<ProgressReportItem>();

            // Populates the list.
            this.PopulateList(reportItems);
        }

        /// <summary>
        /// populates the list
        /// </summary>
        /// <param name="reportItems">list of report items</param>
        public void PopulateList(IList<ProgressReportItem> reportItems)
        {
            // Clearing first makes a refill replace the old contents rather than append to them,
            // and a null or empty input leaves the collection empty. The caller's list holds the
            // same item objects, and this call neither refreshes progress nor checks completion.
            this.ReportItems.Clear();

            if (reportItems != null && reportItems.Count > 0)
            {
                foreach (ProgressReportItem item in reportItems)
                {
                    this.ReportItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Sets the report item to complete.
        /// </summary>
        /// <param name="reportItem">report item</param>
        /// <param name="status">status</param>
        public void SetReportItemToComplete(ProgressReportItem reportItem, ProgressStatus status)
        {
            // Delegates by Id, so every item whose Id matches, ignoring case, is updated and not
            // just this instance; a null reportItem throws here.
            this.SetReportItemToComplete(reportItem.Id, status);
        }

        /// <summary>
        /// Set to complete if there is no more items for install
        /// </summary>
        /// <param name="reportItem"></param>
        /// <param name="status"></param>
        public void SetInstallReportToComplete(ProgressReportItem reportItem, ProgressStatus status)
        {
            // Only rechecks completion from the statuses already set; it changes no item and does
            // not recompute the percentage.
            this.VerifyReportCompletion();
        }

        /// <summary>
        /// Set all report items to complete when the status failed
        /// </summary>
        public void SetInstallReportToCompleteFailed(string failedMessage)
        {
            // Both updates are queued to the UI thread and run after any work already queued
            // there, so they take effect after this method returns.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ProgressDescription = failedMessage;
                ProgressForeground = GetForeground(Foreground.Red);
            }));
        }

        /// <summary>
        /// Matches every item whose Id equals reportItemId ignoring case, so duplicate ids all take
        /// the new status. The loop runs over a ToList snapshot, not over the live collection.
        /// </summary>
        public void SetReportItemToComplete(string reportItemId, ProgressStatus status)
        {
            // Convert to list
            var reportItems = this.ReportItems.ToList().Where(x => string.Compare(x.Id, reportItemId, true) == 0).ToList();

            foreach (var reportItem in reportItems)
            {
                if (reportItem != null)
                {
                    // Set the status.
                    reportItem.Status = status;

                    // Only Success and its aliases, such as Completed, get the good icon; every
                    // other status, including Started and Partial, gets the bad icon and queues a
                    // yellow colour.
                    switch (status)
                    {
                        // The qualified name is needed because ProgressStatus on its own here
                        // means the string property of this class.
                        case CustomUserControls.ProgressStatus.Success:
                            reportItem.Icon = "Images\\Good_32x32.png";
                            break;

                        default:
                            reportItem.Icon = "Images\\bad.png";
                            // Yellow is posted, not set, so a colour that VerifyReportCompletion
                            // posts during the same call is applied after it. Example: a single
                            // item failing queues yellow here and then red from the completion
                            // check (when OnCompletion has a handler), and red stays.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { ProgressForeground = GetForeground(Foreground.Yellow); }));
                            break;
                    }
                }
            }

            // Runs only when the id matched at least one item, so an unknown id changes nothing.
            // The refresh comes first so the percentage is current by the time OnCompletion
            // handlers run.
            if (reportItems != null & reportItems.Count > 0)
            {
                this.RefreshProgress();

                this.VerifyReportCompletion();
            }
        }

        /// <summary>
        /// Add start process for start and end of each processed for the downloading and installation.
        /// Allow to control the process and make the process invisible to the technician.
        /// </summary>
        public void StartProcessNoReportItems(string progressDescription, string processDetailsDescription)
        {
            // Both buttons are off while the step runs, and the details line shows only for
            // non-empty text.
            this.IsCancelEnabled = false;
            this.IsOkEnabled = false;
            this.ProgressDescription = progressDescription;
            this.ProcessDetailsDescription = processDetailsDescription;
            this.IsProcessDetailsVisible = !string.IsNullOrEmpty(processDetailsDescription);
        }

        /// <summary>
        /// Add End process for start and end of each processed for the downloading and installation.
        /// Allow to control the process and make the process invisible to the technician.
        /// </summary>
        public void EndProcessNoReportItems(string progressDescription, string processDetailsDescription)
        {
            // Unlike the start call, this enables OK, which also lets CloseAsOk accept a window
            // close; it leaves the item list and the percentage untouched.
            this.IsCancelEnabled = false;
            this.IsOkEnabled = true;
            this.ProgressDescription = progressDescription;
            this.ProcessDetailsDescription = processDetailsDescription;
            this.IsProcessDetailsVisible = !string.IsNullOrEmpty(processDetailsDescription);
        }

        /// <summary>
        /// Verify the completion of the download.
        /// </summary>
        private void VerifyReportCompletion()
        {
            // An item counts as done when it is Success, Failed or Timeout, aliases included;
            // NotStarted, Started and Partial items keep the batch open, so a Partial item
            // prevents completion here. With an empty list, 0 equals 0 and the batch counts as
            // complete.
            int totalItems = this.ReportItems.Count;

            // Verify if all the messages were already completed.
            int totalDoneItems = (from x in this.ReportItems where x.Status == CustomUserControls.ProgressStatus.Success || x.Status == CustomUserControls.ProgressStatus.Failed || x.Status == CustomUserControls.ProgressStatus.Timeout select x).Count();

            if (totalItems == totalDoneItems)
            {
                if (!NeedsCompletionAcknowledgement)
                {
                    this.IsCancelEnabled = false;
                    this.IsOkEnabled = true;
                }

                // At this point every item is done, so the non-Success count is the number of
                // Failed and Timeout items.
                int totalFailed = (from x in this.ReportItems where x.Status != CustomUserControls.ProgressStatus.Success select x).Count();

                // When acknowledgement is required, the icon waits for _hasAcknowledge;
                // AcknowledgeCompletion does not call this method, so the icon appears only on a
                // later check.
                if (!NeedsCompletionAcknowledgement || _hasAcknowledge)
                {
                    // Example: with 5 items, 2 failed gives 2 < 5 and the warning icon, 5 failed
                    // gives the bad icon, and 0 failed gives the good one.
                    if (totalFailed <= 0)
                    {
                        Icon = "Images\\Good_32x32.png";
                    }
                    else if (totalFailed < this.ReportItems.Count)
                    {
                        Icon = "Images\\Warning_32x32.png";
                    }
                    else
                    {
                        Icon = "Images\\bad.png";
                    }
                }

                // OnCompletion receives the success count, done minus failed, so 5 done with 2
                // failed passes 3. It fires on every check that finds all items done, so a later
                // status change for a done item raises it again. Without a subscriber, none of the
                // panel or colour changes below happen.
                if (this.OnCompletion != null)
                {
                    this.OnCompletion((totalDoneItems - totalFailed));

                    // Hide the details panel.
                    this.IsProcessDetailsVisible = false;

                    // verify if all items failed.
                    if (totalFailed >= totalDoneItems)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ProgressForeground = GetForeground(Foreground.Red);

                        }));
                    }
                    // verify if some items failed.
                    else if (totalFailed > 0)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ProgressForeground = GetForeground(Foreground.Yellow);

                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the report item to started.
        /// </summary>
        /// <param name="reportItem">report item</param>
        public void SetReportItemToStarted(ProgressReportItem reportItem)
        {
            // Takes the first item whose Id is exactly equal, case-sensitive unlike the complete
            // methods; with no match, item is null and the next line throws
            // NullReferenceException.
            var item = this.ReportItems.ToList().Find(x => x.Id == reportItem.Id);
            item.Status = CustomUserControls.ProgressStatus.Started;
            // Started is not a done status, so this refresh leaves the percentage value as it was,
            // but it rewrites the percent text when that text is shown.
            this.RefreshProgress();
        }

        /// <summary>
        /// Refresh progress
        /// </summary>
        private void RefreshProgress()
        {
            if (AutoComputePercentageCompletion)
            {
                // Lock the count.
                lock (this._lockReportDialog)
                {
                    // The acknowledgement counts as one extra unit. Example: 4 items with 2 done
                    // gives 2 / 5 = 40% when acknowledgement is needed, and 2 / 4 = 50% without
                    // it.
                    int totalItems = this.NeedsCompletionAcknowledgement ? this.ReportItems.Count + 1 : this.ReportItems.Count;

                    // Verify if all the messages were already completed.
                    int totalDoneItems = (from x in this.ReportItems where x.Status == CustomUserControls.ProgressStatus.Success || x.Status == CustomUserControls.ProgressStatus.Failed || x.Status == CustomUserControls.ProgressStatus.Timeout select x).Count();

                    double percentageCompleted = 0;

                    // After acknowledgement, the extra unit counts as done, so 4 done items give 5
                    // / 5 = 100%.
                    if (NeedsCompletionAcknowledgement && _hasAcknowledge)
                    {
                        totalDoneItems++;
                    }

                    // The total is 0 only for an empty list without acknowledgement, and in that
                    // case the percentage stays 0 instead of being divided out.
                    if (totalItems != 0)
                    {
                        percentageCompleted = (((double)totalDoneItems / (double)totalItems) * 100);
                    }

                    // Update percentage completion. 
                    PercentageCompletion = percentageCompleted;

                    if (_isShowPercentageAsProcessingDescription)
                    {
                        ShowPercentageCompletion();
                    }
                }
            }
        }
        #endregion .ctor

        #region Relay Commands
        /// <summary>
        /// Initialize the relay commands for the view model.
        /// </summary>
        private void InitializeRelayCommands()
        {
            // Initialize OkCommand.
            this.OkCommand = new RelayCommand(() =>
            {
                // Each command queues its work on the thread pool and returns at once, so the
                // events and the OK close run off the UI thread and only after Execute has
                // returned.
                Task.Factory.StartNew(() => { this.ExecuteOkCommand(); });
            });

            // Initialize CancelCommand.
            this.CancelCommand = new RelayCommand(() =>
            {
                Task.Factory.StartNew(() => { this.ExecuteCancelCommand(); });
            });

            // Initialize DetailsCommand.
            this.DetailsCommand = new RelayCommand(() =>
            {
                Task.Factory.StartNew(() => { this.ExecuteDetailsCommand(); });
            });

            // Initialize CloseCommand.
            this.CloseCommand = new RelayCommand(() =>
            {
                Task.Factory.StartNew(() => { this.ExecuteCloseCommand(); });
            });
        }

        /// <summary>
        /// Execute Close command.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            // Raised on a thread-pool thread, so handlers that touch UI objects must go through
            // the dispatcher.
            if (this.OnDialogClosed != null)
            {
                this.OnDialogClosed();
            }
        }

        /// <summary>
        /// Execute Details command.
        /// </summary>
        private void ExecuteDetailsCommand()
        {
            // Toggles from the current flag, so each Details press flips between shown and hidden.
            this.ShowDetails(!this.IsDetailsVisible);
        }

        /// <summary>
        /// Show Details
        /// </summary>
        /// <param name="isVisible">visible ind</param>
        private void ShowDetails(bool isVisible)
        {
            this.IsDetailsVisible = isVisible;

            if (this.IsDetailsVisible)
            {
                this.DetailsDescription = MainResources.HideDetails;
                // Height grows and shrinks by the same 180 so it stays paired with visibility: 260
                // becomes 440 when shown and returns to 260 when hidden.
                this.DialogHeight = this.DialogHeight + 180;
            }
            else
            {
                this.DetailsDescription = MainResources.ShowDetails;
                this.DialogHeight = this.DialogHeight - 180;
            }
        }

        /// <summary>
        /// Show Message
        /// </summary>
        /// <param name="message">message</param>
        public void ShowMessage(string message)
        {
            // Blank or whitespace messages are ignored, which leaves any earlier message showing;
            // no method in this class sets the message visibility back to false.
            if (!string.IsNullOrWhiteSpace(message))
            {
                this.IsProgressMessageVisible = true;
                this.ProgressMessage = message;
            }
        }

        /// <summary>
        /// Sets the time inded it is processing
        /// </summary>
        /// <param name="timeSpan">time to be processed</param>
        public void ShowProcessingTime(TimeSpan timeSpan)
        {
            // This only stores the time and stops the percent text from overwriting
            // ProcessDetailsDescription. The countdown starts with RunProcessingTimeCountDown, and
            // the first text appears on its first tick, already 10 seconds lower.
            this._isShowPercentageAsProcessingDescription = false;
            _remainingProcessingTime = timeSpan;
        }

        /// <summary>
        /// Hides the processing time
        /// </summary>
        public void HideProcessingTime()
        {
            // Later refreshes show the percent text again; until the next RefreshProgress, the
            // last countdown text stays.
            this._isShowPercentageAsProcessingDescription = true;

            if (this._timer != null)
            {
                // Stopping keeps both the timer object and _timerRunning, so a later
                // RunProcessingTimeCountDown does not start a new timer; Dispose releases it.
                this._timer.Stop();
            }
        }

        /// <summary>
        /// Sets the percentage completion
        /// </summary>
        public void ShowPercentageCompletion()
        {
            // The int cast truncates the percentage, so 66.67 shows as 66; the format string comes
            // from MainResources.
            ProcessDetailsDescription = string.Format(MainResources.ProgressPercentComplete, (int)PercentageCompletion);
        }

        /// <summary>
        /// Spawns a new thread that will simulate processing countdown
        /// </summary>
        public void RunProcessingTimeCountDown()
        {
            // The lock and the flag make repeat calls do nothing: only the first call creates and
            // starts the timer.
            lock (this._timerLock)
            {
                if (!this._timerRunning)
                {
                    // Default to 10 seconds.
                    this._timer = new System.Timers.Timer(10000);
                    // System.Timers.Timer repeats by default, so Elapsed fires every 10 seconds on
                    // a pool thread until the timer is stopped or disposed.
                    this._timer.Elapsed += ProcessingTimer_Elapsed;
                    this._timerRunning = true;
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Lowers the timespan by 10s.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">timer arguments</param>
        private void ProcessingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread every 10 seconds and can drop below zero. The
            // description text is then refreshed from the remaining time.
            _remainingProcessingTime = _remainingProcessingTime.Subtract(new TimeSpan(0, 0, 0, 10));
            UpdateProcessingTimeDescription();
        }

        /// <summary>
        /// Shows the two largest non-zero units, or a single unit when the next smaller one is
        /// zero, using the single or multi format from MainResources. Example: 1 day 3 hours gives
        /// the multi format with 1, ProgressDay, 3, ProgressHours.
        /// </summary>
        private void UpdateProcessingTimeDescription()
        {
            string description = string.Empty;
            string single = MainResources.ProgressTimeRemainingSingle;
            string multi = MainResources.ProgressTimeRemainingMultiple;

            string lblMeasure, oppMeasure;

            // Only the next smaller unit is checked, so 2 days 0 hours 30 minutes falls to the
            // days-only branch and shows 2 days.
            if (_remainingProcessingTime.Days > 0 && _remainingProcessingTime.Hours > 0)
            {
                lblMeasure = _remainingProcessingTime.Days > 1 ? MainResources.ProgressDays : MainResources.ProgressDay;
                oppMeasure = _remainingProcessingTime.Hours > 1 ? MainResources.ProgressHours : MainResources.ProgressHour;

                description = string.Format(multi, _remainingProcessingTime.Days, lblMeasure, _remainingProcessingTime.Hours, oppMeasure);
            }
            else if (_remainingProcessingTime.Days > 0 && _remainingProcessingTime.Hours == 0)
            {
                lblMeasure = _remainingProcessingTime.Days > 1 ? MainResources.ProgressDays : MainResources.ProgressDay;

                description = string.Format(single, _remainingProcessingTime.Days, lblMeasure);
            }
            else if (_remainingProcessingTime.Hours > 0 && _remainingProcessingTime.Minutes > 0)
            {
                lblMeasure = _remainingProcessingTime.Hours > 1 ? MainResources.ProgressHours : MainResources.ProgressHour;
                oppMeasure = _remainingProcessingTime.Minutes > 1 ? MainResources.ProgressMinutes : MainResources.ProgressMinute;

                description = string.Format(multi, _remainingProcessingTime.Hours, lblMeasure, _remainingProcessingTime.Minutes, oppMeasure);
            }
            else if (_remainingProcessingTime.Hours > 0 && _remainingProcessingTime.Minutes == 0)
            {
                lblMeasure = _remainingProcessingTime.Hours > 1 ? MainResources.ProgressHours : MainResources.ProgressHour;

                description = string.Format(single, _remainingProcessingTime.Hours, lblMeasure);
            }
            else if (_remainingProcessingTime.Minutes > 0 && _remainingProcessingTime.Seconds > 0)
            {
                lblMeasure = _remainingProcessingTime.Minutes > 1 ? MainResources.ProgressMinutes : MainResources.ProgressMinute;
                oppMeasure = _remainingProcessingTime.Seconds > 1 ? MainResources.ProgressSeconds : MainResources.ProgressSecond;

                description = string.Format(multi, _remainingProcessingTime.Minutes, lblMeasure, _remainingProcessingTime.Seconds, oppMeasure);
            }
            else if (_remainingProcessingTime.Minutes > 0 && _remainingProcessingTime.Seconds == 0)
            {
                lblMeasure = _remainingProcessingTime.Minutes > 1 ? MainResources.ProgressMinutes : MainResources.ProgressMinute;

                description = string.Format(single, _remainingProcessingTime.Minutes, lblMeasure);
            }
            else if (_remainingProcessingTime.Seconds > 0)
            {
                lblMeasure = _remainingProcessingTime.Seconds > 1 ? MainResources.ProgressSeconds : MainResources.ProgressSecond;

                description = string.Format(single, _remainingProcessingTime.Seconds, lblMeasure);
            }
            else
            {
                // Default value.
                description = string.Format(single, 1, MainResources.ProgressSecond);
            }

            // This runs on the timer thread. Zero or negative time, whose parts are then negative,
            // ends in the 1-second text; for example, 5 seconds minus one 10-second tick leaves -5
            // seconds.
            ProcessDetailsDescription = description;
        }

        /// <summary>
        /// Execute Cancel command.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            // Raised on a pool thread; this neither closes the dialog nor stops the timer.
            if (this.OnCancelButtonClicked != null)
            {
                this.OnCancelButtonClicked();
            }
        }

        /// <summary>
        /// The dialog's own closing (its title bar, Alt+F4, or the close the job's handler makes):
        /// once the job has enabled OK it does what OK does and answers true; while OK is disabled
        /// the job still runs on this view model, so it answers false and the dialog stays open.
        /// </summary>
        public bool CloseAsOk()
        {
            if (IsOkEnabled)
            {
                // Execute only queues ExecuteOkCommand, so the handlers and the close run after
                // this method has already returned true.
                OkCommand.Execute(null);
            }

            return IsOkEnabled;
        }

        /// <summary>
        /// Execute Ok command.
        /// </summary>
        private void ExecuteOkCommand()
        {
            if (this.OnOkButtonClicked != null)
            {
                this.OnOkButtonClicked();
            }

            // CloseAsOk runs OK too, also for the close the handler makes: the handler is taken
            // once, so it runs once.
            var closeHandler = System.Threading.Interlocked.Exchange(ref CloseHandler, null);
            if (closeHandler != null)
            {
                // BeginInvoke moves the close back onto the UI thread, since this method runs on a
                // pool thread; the close is queued, not waited for.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(closeHandler);
            }
        }

        /// <summary>
        /// Gets the foreground color
        /// </summary>
        /// <param name="foreground"></param>
        /// <returns>the target color</returns>
        private Brush GetForeground(Foreground foreground)
        {
            string color = string.Empty;

            // Only the three members of the private enum map to a colour, and the callers here
            // pass only those.
            switch (foreground)
            {
                case Foreground.Green:
                    color = GREEN_COLOR;
                    break;
                case Foreground.Yellow:
                    color = YELLOW_COLOR;
                    break;
                case Foreground.Red:
                    color = RED_COLOR;
                    break;
            }

            // Each two-digit pair is parsed in base 16 into one byte, red then green then blue.
            // Every call makes a new brush, and in the dispatcher lambdas that happens on the UI
            // thread.
            return new SolidColorBrush(Color.FromRgb(Convert.ToByte(Convert.ToUInt32(color.Substring(0, 2), 16)),
                Convert.ToByte(Convert.ToUInt16(color.Substring(2, 2), 16)),
                Convert.ToByte(Convert.ToUInt32(color.Substring(4, 2), 16))));
        }

        /// <summary>
        /// Acknowledge the completion to both views 
        /// </summary>
        public void AcknowledgeCompletion()
        {
            // Does nothing unless acknowledgement is required. The refresh first counts the extra
            // unit, then the percentage is forced to 100 even if items are still open, and OK is
            // enabled.
            if (NeedsCompletionAcknowledgement)
            {
                _hasAcknowledge = true;
                RefreshProgress();
                PercentageCompletion = 100;
                IsCancelEnabled = false;
                IsOkEnabled = true;
            }
        }

        /// <summary>
        /// Methods for disposing
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes before disposing and clears the field, so a second call does nothing;
            // _timerRunning stays set, so the countdown cannot be restarted on this instance.
            if (this._timer != null)
            {
                this._timer.Elapsed -= ProcessingTimer_Elapsed;
                this._timer.Dispose();
                this._timer = null;
            }
        }

        /// <summary>
        /// Sets the download report item to complete. 
        /// </summary>
        /// <param name="reportItemId">report Item id</param>
        /// <param name="status">status</param>
        public void SetDownloadReportItemToComplete(string reportItemId, ProgressStatus status)
        {
            // Uses the same case-insensitive match as SetReportItemToComplete, but it neither
            // refreshes the percentage nor checks completion, so OK and OnCompletion are left as
            // they were.
            var reportItems = ReportItems.ToList().Where(x => string.Compare(x.Id, reportItemId, true) == 0).ToList();

            foreach (var reportItem in reportItems)
            {
                if (reportItem != null)
                {
                    // Set the status.
                    reportItem.Status = status;
                    // Every status other than Success is given this fixed text, which replaces
                    // the description the Status setter just set.
                    if (status != CustomUserControls.ProgressStatus.Success)
                    {
                        reportItem.StatusDescription = "Failed To Download";
                    }

                    // Partial posts yellow and every other non-Success status posts red; because
                    // both are posted, the colour from the last call wins.
                    switch (status)
                    {
                        case CustomUserControls.ProgressStatus.Success:
                            reportItem.Icon = "Images\\Good_32x32.png";
                            break;

                        case CustomUserControls.ProgressStatus.Partial:
                            reportItem.Icon = "Images\\bad.png";
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { ProgressForeground = GetForeground(Foreground.Yellow); }));
                            break;

                        default:
                            reportItem.Icon = "Images\\bad.png";
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { ProgressForeground = GetForeground(Foreground.Red); }));
                            break;
                    }
                }
            }

        }
        #endregion Relay Commands

        /// <summary>
        /// Private selector for the three colours that GetForeground builds.
        /// </summary>
        private enum Foreground
        {
            Green = 0,
            Yellow = 1,
            Red = 2
        }
    }

    /// <summary>
    /// A report item.
    /// </summary>
    public class ProgressReportItem : BaseViewModel
    {
        /// <summary>
        /// A new item has status NotStarted, the enum's 0 value, and shows the loading image until
        /// an icon is assigned.
        /// </summary>
        private ProgressStatus _status;
        private string _statusDescription;

        /// <summary>
        /// The dialog methods match items on this: the complete methods ignore case, and
        /// SetReportItemToStarted does not.
        /// </summary>
        public string Id { get; set; }
        public string TrexId { get; set; }
        public string Unit { get; set; }
        public string ContentType { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }

        private string _icon = "Images\\Loading_32x32.gif";

        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                RaiseNotifyPropertyChanged("Icon");
            }
        }

        public ProgressStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                // The description is derived from the new status before the change events are
                // raised; SetDownloadReportItemToComplete overwrites it right afterwards for
                // non-Success statuses.
                StatusDescription = ProgressStatusDescription.GetStatusDescription(_status);
                RaiseNotifyPropertyChanged("Status");
                RaiseNotifyPropertyChanged("StatusDescription");
            }
        }
        /// <summary>
        /// Gets or sets the status description.
        /// </summary>
        /// <value>
        /// The status description.
        /// </value>
        public string StatusDescription
        {
            get
            {
                return _statusDescription;
            }
            set
            {
                // Can be set on its own, but the next Status assignment replaces it.
                _statusDescription = value;
                RaiseNotifyPropertyChanged("StatusDescription");
            }
        }
    }
}
