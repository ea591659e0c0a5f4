/*
 * Drives the PC update screen: Initialize checks for updates, then returns to the main page,
 * downloads and installs the updates, or shows a prompt so the user can choose. Each stage runs an
 * update-manager call on the thread pool and races it against a delay: 60 seconds for the check
 * and one hour each for the download and the install. Timeouts and failures go to a handler for
 * that stage, which logs them and passes a message to SkipUpdateAction. SkipUpdateAction shows the
 * message for three seconds and then has the parent view model show its main page. Initialize
 * stores the parent and the update status that the commands later read, and every screen change
 * goes through SetVisibilities.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Unity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UpgradeStudio.Model;

namespace UpgradeStudio.ViewModel
{
    public class PcUpdateViewModel : ViewModelBase
    {
        PcUpdateManager _pcUpdateManager;
        private Visibility _loadingIconVisibility, _optionsPromptVisibility, _skipPromptVisibility = Visibility.Collapsed, _exitPromptVisibility = Visibility.Collapsed;
        /// <summary>
        /// Starts as UpdatesUnavailable and is overwritten by the result of the check;
        /// DownloadUpdateAction reads it to choose its message.
        /// </summary>
        private UpdateStatus _updateType;
        /// <summary>
        /// Set by Initialize; its runtime type (UpdateSplashScreenViewModel or MainViewModel)
        /// decides which prompt button is shown and whose ShowMainPage is called.
        /// </summary>
        private object _parentViewModel;
        /// <summary>
        /// Delay tasks that race the update-manager calls in Task.WhenAny; whichever finishes first
        /// decides between the result path and the timeout path.
        /// </summary>
        private Task _installTimeout, _downloadTimeout, _updateTimeout;
        private string _pcUpdateMessage;
        private Visibility _infoIconVisibility;
        private ILogger _logger;
        private int _messageSpan;

        public Visibility LoadingIconVisibility
        {
            get
            {
                return _loadingIconVisibility;
            }
            set
            {
                _loadingIconVisibility = value;
                RaisePropertyChanged("LoadingIconVisibility");
            }
        }
        public int MessageSpan
        {
            get
            {
                return _messageSpan;
            }
            set
            {
                _messageSpan = value;
                RaisePropertyChanged("MessageSpan");
            }
        }
        public Visibility InfoIconVisibility
        {
            get
            {
                return _infoIconVisibility;
            }
            set
            {
                _infoIconVisibility = value;
                RaisePropertyChanged("InfoIconVisibility");
            }
        }
        public Visibility SkipPromptVisibility
        {
            get
            {
                return _skipPromptVisibility;
            }
            set
            {
                _skipPromptVisibility = value;
                RaisePropertyChanged("SkipPromptVisibility");
            }
        }
        public Visibility ExitPromptVisibility
        {
            get
            {
                return _exitPromptVisibility;
            }
            set
            {
                _exitPromptVisibility = value;
                RaisePropertyChanged("ExitPromptVisibility");
            }
        }

        public Visibility OptionsPromptVisibility
        {
            get
            {
                return _optionsPromptVisibility;
            }
            set
            {
                _optionsPromptVisibility = value;
                RaisePropertyChanged("OptionsPromptVisibility");
            }
        }
        public string PcUpdateMessage
        {
            get
            {
                return _pcUpdateMessage;
            }
            set
            {
                _pcUpdateMessage = value;
                RaisePropertyChanged("PcUpdateMessage");
            }
        }
        /// <summary>
        /// SkipUpdateCommand calls SkipUpdateAction with no message, so it goes straight to the
        /// parent's main page without the three-second notice.
        /// </summary>
        public RelayCommand SkipUpdateCommand { get; set; }
        public RelayCommand ExitUpdateCommand { get; set; }
        public RelayCommand DownloadUpdateCommand { get; set; }

        public PcUpdateViewModel(PcUpdateManager pcUpdateManager)
        {
            _pcUpdateManager = pcUpdateManager;
            SkipUpdateCommand = new RelayCommand(() => SkipUpdateAction());
            DownloadUpdateCommand = new RelayCommand(() => DownloadUpdateAction());
            // The exit button closes the whole application rather than only this screen.
            ExitUpdateCommand = new RelayCommand(ExitAction);

            // The logger is keyed to the constructor's declaring type, which is PcUpdateViewModel.
            _logger = new FredLog4NetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }
        public async Task Initialize(object parentViewModel, bool isStartingInstall = true)
        {
            _parentViewModel = parentViewModel;
            _updateType = UpdateStatus.UpdatesUnavailable;
            // Shows the loading icon and the checking message across span 3, since no buttons are
            // visible yet.
            SetVisibilities(Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed, MainResources.PcUpdateCheckMessage, 3);
            try
            {
                // The manager is initialised before the check; a failure here reaches the same
                // handler as a failed check.
                await _pcUpdateManager.Initialize();

                await CheckUpdates(isStartingInstall);
            }
            catch (Exception ex)
            {
                CheckingExceptionOccurs(ex);
            }
        }
        /// <summary>
        /// Reached from the download button or from CheckUpdates; it downloads on the thread pool
        /// and, if that finishes within an hour, hands the downloaded contents to InstallPcUpdates.
        /// </summary>
        private async Task DownloadUpdateAction()
        {
            Func<Task<List<IContent>>> downloadFunction = null;
            var contentsToInstall = new List<IContent>();
            string displayMessage = string.Empty;
            // If the status is neither UpdatesAvailable nor UpdatingStarted, the logged and
            // displayed message stays empty.
            if (_updateType == UpdateStatus.UpdatesAvailable)
            {
                displayMessage = MainResources.PcUpdateDownloadMessage;
            }
            else if (_updateType == UpdateStatus.UpdatingStarted)
            {
                displayMessage = MainResources.ConfiguringMessage;
            }
            _logger.Info(displayMessage);
            SetVisibilities(Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed, displayMessage, 3);

            // 3,600,000 ms is one hour.
            _downloadTimeout = Task.Delay(3600000);
            try
            {
                downloadFunction = _pcUpdateManager.DownloadPcUpdates;

                var downloadTask = Task.Run(downloadFunction);

                var completedTask = await Task.WhenAny(downloadTask, _downloadTimeout);

                if (completedTask == downloadTask)
                {
                    // If the download faulted, reading Result throws an AggregateException, which
                    // the catch below routes to DownloadExceptionOccurs.
                    contentsToInstall = downloadTask.Result;
                    await InstallPcUpdates(contentsToInstall);
                }
                else if (completedTask == _downloadTimeout)
                {
                    DownloadExceptionOccurs(new TimeoutException(MainResources.PcUpdateDownloadTimeoutMessage));

                }
                if (completedTask.Exception != null)
                {
                    DownloadExceptionOccurs(completedTask.Exception);
                }
            }
            catch (Exception ex)
            {
                DownloadExceptionOccurs(ex);
            }
        }
        /// <summary>
        /// With displayingMessage false it only switches to the parent's main page. With it true,
        /// it first shows the message beside the info icon for three seconds and falls back to a
        /// parent-specific default message when none is given.
        /// </summary>
        private async Task SkipUpdateAction(bool displayingMessage = false, string displayMessage = null)
        {
            try
            {
                if (_parentViewModel is UpdateSplashScreenViewModel)
                {
                    UpdateSplashScreenViewModel updateSplashScreenViewModel = _parentViewModel as UpdateSplashScreenViewModel;

                    if (displayingMessage)
                    {
                        if (displayMessage == null)
                            displayMessage = MainResources.PcUpdateCheckUnavailableShowMainMessage;
                        SetVisibilities(Visibility.Visible, Visibility.Hidden, Visibility.Hidden, displayMessage, 3);
                        await Task.Delay(3000);
                    }
                    // ShowMainPage runs through the application dispatcher, so it executes on the
                    // UI thread even when this code continues on another thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(updateSplashScreenViewModel.ShowMainPage);

                }
                // This is a separate if and not an else: a parent that matches neither type leads
                // to no navigation and no message.
                if (_parentViewModel is MainViewModel)
                {
                    MainViewModel mainViewModel = _parentViewModel as MainViewModel;
                    if (displayingMessage)
                    {
                        if (displayMessage == null)
                            displayMessage = MainResources.PcUpdateCheckUnavailableMessage;
                        SetVisibilities(Visibility.Visible, Visibility.Hidden, Visibility.Hidden, displayMessage, 3);
                        await Task.Delay(3000);
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(mainViewModel.ShowMainPage);
                }
            }
            catch(Exception ex)
            {
                // Logs the failure and rethrows it to whoever awaits this method.
                ThrowException(ex);
            }
        }
        private void ExitAction()
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Unlike the download and install stages, this one returns as soon as a timeout or
        /// exception is handled, so the decision below only runs on a completed check.
        /// </summary>
        private async Task CheckUpdates(bool isStartingInstall)
        {
            Func<Task<UpdateStatus>> checkFunction = null;
            _logger.Info(MainResources.CheckingUpdatesMessage);

            _updateType = UpdateStatus.UpdatesUnavailable;
            // A 60-second limit for the check.
            _updateTimeout = Task.Delay(new TimeSpan(0, 0, 60));
            try
            {
                checkFunction = _pcUpdateManager.HasPcUpdates;

                var checkTask = Task.Run(checkFunction);

                var completedTask = await Task.WhenAny(checkTask, _updateTimeout);

                if (completedTask == checkTask)
                {
                    // A faulted check throws here when Result is read, so it ends in the catch and
                    // is logged per inner exception.
                    _updateType = checkTask.Result;
                }
                else if (completedTask == _updateTimeout)
                {
                    CheckingExceptionOccurs(new TimeoutException(MainResources.PcUpdateCheckTimeoutMessage));
                    return;
                }
                if (completedTask.Exception != null)
                {
                    CheckingExceptionOccurs(completedTask.Exception);
                }

            }
            catch (Exception ex)
            {
                CheckingExceptionOccurs(ex);
                return;
            }

            // No updates leads to the main page with the default notice. Any other status either
            // downloads at once when isStartingInstall is true, or shows the options prompt so the
            // user can pick download or skip/exit.
            if (_updateType == UpdateStatus.UpdatesUnavailable)
            {
                await SkipUpdateAction(true);
            }
            else if (isStartingInstall)
            {
                await DownloadUpdateAction();
            }
            else
            {
                // Span 1 is used whenever the options prompt is visible. When the prompt is hidden
                // or collapsed, span 3 is used.
                SetVisibilities(Visibility.Visible, Visibility.Collapsed, Visibility.Visible, MainResources.PcUpdateCheckAvailableMessage, 1);
            }
        }
        private async Task InstallPcUpdates(List<IContent> contentsToInstall)
        {
            Func<Task> installFunction = null;
            // An empty download result counts as a failed download. The user sees the prompt again
            // and can retry or skip, and nothing is installed.
            if (contentsToInstall.Count == 0)
            {
                SetVisibilities(Visibility.Visible, Visibility.Collapsed, Visibility.Visible,
                                    MainResources.PcUpdateDownloadFailedMessage, 1);
                return;
            }
            _logger.Info(MainResources.PcUpdateUpdatingMessage);
            SetVisibilities(Visibility.Visible, Visibility.Hidden, Visibility.Hidden, MainResources.PcUpdateUpdatingMessage, 3);
            // Keeps the updating message on screen for three seconds before the install starts.
            await Task.Delay(3000);

            _installTimeout = Task.Delay(3600000);
            try
            {
                installFunction = () => _pcUpdateManager.InstallPcUpdates(contentsToInstall);
                var installTask = Task.Run(installFunction);

                var completedTask = await Task.WhenAny(installTask, _installTimeout);

                // After a successful install this method takes no further step. The screen keeps
                // the updating message that was set above.
                if (completedTask == _installTimeout)
                {
                    InstallExceptionOccurs(new TimeoutException(MainResources.PcUpdateUpdatingTimeoutMessage));
                }
                // A faulted install task finishes first, so its AggregateException is handled here
                // and not by the catch.
                if (completedTask.Exception != null)
                {
                    InstallExceptionOccurs(completedTask.Exception);
                }
            }
            catch (Exception ex)
            {
                InstallExceptionOccurs(ex);
            }
            
        }
        /// <summary>
        /// Sets the info and loading icons, the options prompt, the message and its span as one
        /// unit. The options visibility is copied to the exit prompt for a splash-screen parent and
        /// to the skip prompt for a main-view parent, so only one of those two buttons follows the
        /// prompt.
        /// </summary>
        private void SetVisibilities(Visibility infoIconVisibility = Visibility.Hidden, Visibility loadingIconVisibility = Visibility.Hidden,
                                     Visibility optionsPromptVisibility = Visibility.Hidden, string pcUpdateMessage = null, int messageSpan = 1)
        {
            InfoIconVisibility = infoIconVisibility;
            LoadingIconVisibility = loadingIconVisibility;
            OptionsPromptVisibility = optionsPromptVisibility;
            if (_parentViewModel is UpdateSplashScreenViewModel)
            {
                ExitPromptVisibility = optionsPromptVisibility;
            }
            if (_parentViewModel is MainViewModel)
            {
                SkipPromptVisibility = optionsPromptVisibility;
            }
            PcUpdateMessage = pcUpdateMessage;
            MessageSpan = messageSpan;
        }

        /// <summary>
        /// A timeout shows its own message, which is the check-timeout resource text. An
        /// AggregateException logs each inner exception and shows the generic check error. Any
        /// other exception shows the same error without logging. Every branch then leads to the
        /// main page through SkipUpdateAction.
        /// </summary>
        private void CheckingExceptionOccurs(Exception ex)
        {
            if (ex is TimeoutException)
            {
                _logger.Exception(ex);
                // SkipUpdateAction is started here without being awaited, so this handler returns
                // before the three-second notice ends.
                SkipUpdateAction(true,ex.Message);
            }
            else if (ex is AggregateException)
            {
                foreach (var exception in ((AggregateException)ex).InnerExceptions)
                {
                    _logger.Exception(exception);
                }
                SkipUpdateAction(true, MainResources.PcUpdateCheckErrorMessage);
            }
            else
            {
                SkipUpdateAction(true, MainResources.PcUpdateCheckErrorMessage);
            }

        }
        /// <summary>
        /// Uses the same pattern as the check handler, with the download timeout or download error
        /// message.
        /// </summary>
        private void DownloadExceptionOccurs(Exception ex)
        {
            if (ex is TimeoutException)
            {
                _logger.Exception(ex);
                SkipUpdateAction(true, ex.Message);
            }
            else if (ex is AggregateException)
            {
                foreach (var exception in ((AggregateException)ex).InnerExceptions)
                {
                    _logger.Exception(exception);
                }
                SkipUpdateAction(true, MainResources.PcUpdateDownloadErrorMessage);
            }
            else
            {
                SkipUpdateAction(true, MainResources.PcUpdateDownloadErrorMessage);
            }
        }
        /// <summary>
        /// Uses the same pattern as the check handler, with the updating timeout or updating error
        /// message. Each branch shows the message and then returns to the main page.
        /// </summary>
        private void InstallExceptionOccurs(Exception ex)
        {
            if (ex is TimeoutException)
            {
                _logger.Exception(ex);
                SkipUpdateAction(true, ex.Message);
            }
            else if (ex is AggregateException)
            {
                foreach (var exception in ((AggregateException)ex).InnerExceptions)
                {
                    _logger.Exception(exception);
                }
                SkipUpdateAction(true, MainResources.PcUpdateUpdatingErrorMessage);
            }
            else
            {
                SkipUpdateAction(true, MainResources.PcUpdateUpdatingErrorMessage);
            }
        }
        /// <summary>
        /// Logs before rethrowing, so the failure is recorded even if the caller does not handle
        /// it.
        /// </summary>
        private void ThrowException(Exception ex)
        {
            _logger.Exception(ex);
            throw ex;
        }
    }

}
