/*
 * Runs activation for the Trex units selected in a WPF MVVM view model. The view hands over a
 * selection, which is narrowed to unactivated units, and each unit is checked for USB and a live
 * connection. Commands then start each activation on a background task. Each activation gets one
 * GUID that serves as the progress-report row id, the key in a shared percentage dictionary and
 * the orchestrator request id, so progress callbacks and the orchestrator's completion event can
 * find their row. A semaphore that starts at zero holds every background activation until the
 * progress dialog exists on the UI thread; the dialog then releases one waiter per row. Activation
 * goes online through the orchestrator when DORDANOR is connected, the user is logged in and no
 * key was typed; otherwise the typed key is verified by the license manager and sent offline, and
 * both paths race the request against a two-minute delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CustomUserControls;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.CustomUserControls;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.Properties;
using UpgradeStudio.View;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// Selection state and activation-run state live on this one instance. The run state (progress
    /// dictionary, dialog, dialog view model, open-dialog counter) is touched both from the UI
    /// thread and from background tasks, and the callbacks that update the dictionary and dialog
    /// take _progressLock.
    /// </summary>
    public class ActivateViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Wires the commands, takes a first snapshot of the DORDANOR login state for the pane
        /// text, and subscribes to orchestrator completions. That subscription is what moves a
        /// dialog row to Completed or Failed when a request finishes.
        /// </summary>
        public ActivateViewModel(IOrchestratorService orchestratorService, IPlatformManager platformManager,
            IPlatformLicenseManager platformLicenseManager)
        {
            _orchestratorService = orchestratorService;
            _platformLicenseManager = platformLicenseManager;
            _platformManager = platformManager;
            // The logger is named after the declaring type found by reflection, which is
            // ActivateViewModel.
            _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // Keyed by service-request GUID and holding each run's latest percentage, from 0 to
            // 100. The entries are averaged into the dialog's overall percentage.
            _activationRequestProgressResult = new Dictionary<Guid, double>();

            // Runs only when a unit is given, and then either when the user is logged in or, if
            // not, when that unit's key mask is complete. The expression reduces to obj != null &&
            // (IsLogged || obj.IsMaskCompleted).
            ActivateCommand = new RelayCommand<TrexViewModel>(ActivateSingleTrex, obj =>
                obj != null &&
                (obj.IsMaskCompleted && !IsLogged || IsLogged));

            ActivateAllCommand = new RelayCommand(ActivateAllTrex);
            GetActivationKeyCommand = new RelayCommand(OpenActivationDialog);
            OpenLinkCommand = new RelayCommand(OpenLink);
            // The view sends an object array of [bool maskCompleted, TrexViewModel] when the key
            // text changes; see IsTrexLicenseKeyCompleted.
            ChangeTextCommand = new RelayCommand<object[]>(IsTrexLicenseKeyCompleted);

            _logger.Info("AP loaded.");

            // Same three steps as RefreshOnLoginLogout, without its log line. The
            // disconnected-activation form is shown only when nobody is logged in.
            IsLogged = DordanorConnectionInfo.DORDANORUserIsLoggedIn;
            DisconnectedActivationVisibility = IsLogged ? Visibility.Collapsed : Visibility.Visible;
            UpdateActivationPaneMessage();

            // The handler checks each id against the GUIDs in the progress dictionary, so
            // completions of requests this model did not register change nothing.
            _orchestratorService.OnExecuteRequestCompleted += OrchestratorService_OnExecuteRequestCompleted;
        }

        #endregion

        #region View Stuffs

        /// <summary>
        /// Returns the pane to its no-selection message after a successful activation.
        /// OrchCallToActivate posts it through the dispatcher because it runs on a background task.
        /// </summary>
        private void ShowContentPane()
        {
            ContentMessagePlaceholder = MainResources.TrexListNotActivatedSelection;
            ActivationPaneMessageVisibility = Visibility.Visible;
            ActivationPaneVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds SelectedTrexes from the view's current selection. Activated units and null
        /// entries are dropped, and every other unit is marked selected. Units without USB among
        /// their connection types, or not connected, stay in the selection but have their form
        /// hidden and are counted, so DisplayActivationPane can tell when nothing selected can be
        /// activated. Example: three unactivated units, one without USB, gives SelectedTrexes.Count
        /// 3 and nonUsbConnectionCount 1.
        /// </summary>
        public void HandleTrexSelection(IList trexViewModels)
        {
            try
            {
                // Cleared first so units deselected since the last call drop out. Their IsSelected
                // flag is not reset here.
                SelectedTrexes.Clear();
                var nonUsbConnTrexCount = 0;

                if (trexViewModels != null && trexViewModels.Count > 0)
                {
                    foreach (var item in trexViewModels)
                    {
                        // A hard cast: an item of another type throws into the catch below and
                        // leaves SelectedTrexes partly filled.
                        var trexViewModel = (TrexViewModel) item;

                        // Already activated units never enter SelectedTrexes, so ActivateAllTrex,
                        // which walks that collection, never reaches them.
                        if (trexViewModel == null || trexViewModel.PlatformIsActivated) continue;

                        SelectedTrexes.Add(trexViewModel);
                        trexViewModel.IsSelected = true;


                        // Needs both USB in the unit's available connection types and a live
                        // connection; if either is missing the form is hidden. ExecuteActivation
                        // checks both again when the run starts.
                        if (!trexViewModel.Model.AvailableConnectionTypes.Contains(PlatformConnectionType.Usb) ||
                            !trexViewModel.PlatformIsConnected)
                        {
                            nonUsbConnTrexCount++;
                            trexViewModel.ActivationFormVisibility = Visibility.Collapsed;
                            continue;
                        }

                        trexViewModel.ActivationFormVisibility = Visibility.Visible;
                        // Refreshes the login-dependent text and the disconnected form once per
                        // usable unit. The result depends only on the current login state, so
                        // repeated calls set the same values.
                        RefreshOnLoginLogout();
                    }

                    // Stored only after the loop, so DisplayActivationPane compares it with the
                    // finished selection.
                    nonUsbConnectionCount = nonUsbConnTrexCount;
                    DisplayActivationPane();
                }
                else
                {
                    // An empty or null selection shows the same no-selection message as
                    // ShowContentPane.
                    ContentMessagePlaceholder = MainResources.TrexListNotActivatedSelection;
                    ActivationPaneMessageVisibility = Visibility.Visible;
                    ActivationPaneVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
                // Any failure here, including a bad cast, is logged at info level, and the pane
                // keeps whatever state it had reached.
                _logger.Info("Error handling Trex selection");
            }            
        }

        /// <summary>
        /// Starts activation of one unit. The call does nothing while a progress dialog is open,
        /// because _progressCtr counts dialogs shown and not yet closed. The new GUID becomes both
        /// the service request id and the report row id, which is how later SetReportItemToComplete
        /// calls find the row.
        /// </summary>
        private void ActivateSingleTrex(TrexViewModel trexVm)
        {
            if (_progressCtr > 0) return;
            var serviceReqSpec = new ServiceRequestSpecifier();
            var progReportItems = new List<ProgressReportItem>();

            // The row starts InProcess. The activation methods or the orchestrator completion
            // handler later move it to a final status.
            var progReport = new ProgressReportItem()
            {
                Status = ProgressStatus.InProcess,
                TrexId = trexVm.Model.Id,
                Name = trexVm.Model.Name
            };
            serviceReqSpec.ServiceRequestId = Guid.NewGuid();
            serviceReqSpec.PlatformId = trexVm.Model.Id;
            progReport.Id = serviceReqSpec.ServiceRequestId.ToString();

            progReportItems.Add(progReport);

            // Start activation
            Task.Factory.StartNew(() => ExecuteActivation(serviceReqSpec, trexVm));

            // The dialog launch is queued on the dispatcher, so when this runs on the UI thread it
            // executes after this method returns. The dictionary entry added below is therefore in
            // place before the background task, blocked on the semaphore, is released.
            Application.Current.Dispatcher.BeginInvoke(new Action<List<ProgressReportItem>>(LaunchProgressDialog), progReportItems);

            lock (_progressLock)
            {
                // Starts at 0 so this run counts as not begun in the overall percentage until
                // progress arrives.
                _activationRequestProgressResult.Add(serviceReqSpec.ServiceRequestId, 0);
            }
        }

        /// <summary>
        /// Starts activation for every selected unit that is ready. With nobody logged in a unit
        /// needs a complete key mask, and a busy unit is skipped. All rows and progress entries are
        /// created first, then one dialog is queued for the whole batch, and only then are the
        /// tasks started. Example: three selected units, one busy and one with an incomplete mask
        /// while logged out, gives one row, one dictionary entry and one task.
        /// </summary>
        private void ActivateAllTrex()
        {
            // Read once so every unit in this pass is judged by the same login state.
            var isLoggedIn = DordanorConnectionInfo.DORDANORUserIsLoggedIn;
            var progReportItems = new List<ProgressReportItem>();
            var svcsToDo = new Dictionary<Guid, TrexViewModel>();

            foreach (var trexes in SelectedTrexes)
            {
                if (!isLoggedIn && !trexes.IsMaskCompleted) continue;
                if (trexes.IsBusy) continue;

                var progReport = new ProgressReportItem()
                {
                    Status = ProgressStatus.InProcess,
                    TrexId = trexes.Model.Id,
                    Name = trexes.Model.Name
                };

                // One GUID per unit ties together the row id, the dictionary key and, in the
                // second loop, the request id.
                var svcId = Guid.NewGuid();
                progReport.Id = svcId.ToString();
                progReportItems.Add(progReport);

                // Kept so the tasks can be started only after the dialog has been queued.
                svcsToDo.Add(svcId, trexes);

                lock (_progressLock)
                {
                    _activationRequestProgressResult.Add(svcId, 0);
                }
            }

            // Start Process Dialog      
            Application.Current.Dispatcher.BeginInvoke(new Action<List<ProgressReportItem>>(LaunchProgressDialog),
                progReportItems);

            // foreach declares svcsTask anew for each iteration, so every lambda below captures
            // its own unit and request id. With no ready units the dialog still opens with an
            // empty list, and no task is started.
            foreach (var svcsTask in svcsToDo)
            {
                var srs = new ServiceRequestSpecifier();                
                srs.ServiceRequestId = svcsTask.Key;
                srs.PlatformId = svcsTask.Value.Model.Id;
                // Each activation runs on a task of its own, as a single activation does, so the UI
                // thread is free to open the dialog that releases them.
                Task.Factory.StartNew(() => ExecuteActivation(srs, svcsTask.Value));
            }
        }

        /// <summary>
        /// Runs one activation on a background task. After the semaphore wait it clears the unit's
        /// earlier result message, then requires the unit to be connected, loaded correctly and
        /// offering USB before handing over to OrchCallToActivate. Otherwise it marks the row
        /// Failed and shows one of two messages: one when USB is missing, another when the unit is
        /// not connected or not loaded. As an async void method it cannot be awaited by callers,
        /// and the catch below handles its failures.
        /// </summary>
        private async void ExecuteActivation(ServiceRequestSpecifier serviceReqSpec, TrexViewModel tvm)
        {
            // Blocks until LaunchProgressDialog has run on the UI thread, so _progressDialogVm
            // exists before any failure below is reported to it. The dialog releases one waiting
            // activation for each of its rows.
            _launchProgDialogSemaphore.Wait();
            // reset
            ClearActivationValRes(tvm);
            try
            {
                // The type pattern also rules out a null tvm.
                if (tvm is TrexViewModel selectedTrex && selectedTrex.PlatformIsConnected && selectedTrex.IsLoadedCorrectly())
                {
                    var conn = selectedTrex.Model.AvailableConnectionTypes;
                    if (conn.Contains(PlatformConnectionType.Usb))
                    {
                        // OrchCallToActivate chooses the online or offline path and records the
                        // result.
                        await Task.Factory.StartNew(() => OrchCallToActivate(serviceReqSpec, tvm));
                    }
                    else
                    {
                        // The row id is the request GUID as a string, matching the id the row was
                        // given when it was created.
                        _progressDialogVm.SetReportItemToComplete(serviceReqSpec.ServiceRequestId.ToString(),
                            ProgressStatus.Failed);
                        _progressDialogVm.ShowMessage(UpgradeStudioResources.ActivationMakeSureTrexConnected);
                    }
                }
                else
                {
                    _progressDialogVm.SetReportItemToComplete(serviceReqSpec.ServiceRequestId.ToString(),
                        ProgressStatus.Failed);
                    _progressDialogVm.ShowMessage(UpgradeStudioResources.ActivationMakeSureTrexConnectedUSB);
                }
            }
            catch (Exception e)
            {
                _logger.Exception(e);
                // Switches the list area to the general error pane; the dialog row for this
                // request is not changed here.
                DisplayViewGeneralError(MainResources.OperationFailedCheckLogs);
            }
        }

        /// <summary>
        /// Resolves a model id to a platform id through IpsDataResolver. The resolved id is kept
        /// only if the platform manager lists a platform with exactly that id whose state is
        /// Online; otherwise the original id comes back unchanged. Both activation paths call this
        /// just before sending the request.
        /// </summary>
        private string SetPlatformId(string modelId)
        {
            var platformHostName = IpsDataResolver.ResolveToPlatformId(modelId);

            if (_platformManager.GetPlatforms().Any(x =>
                x.Id == platformHostName && x.ConnectionState == PlatformConnectionState.Online))
            {
                return platformHostName;
            }

            return modelId;
        }

        /// <summary>
        /// Chooses the activation path and acts on its (success, message) result. Online activation
        /// needs a DORDANOR connection and a logged-in user, and a typed key forces the
        /// disconnected path even then. On failure the message is only logged and no history is
        /// written. On success the unit gets a history entry, the change log is saved to settings
        /// and the pane returns to its no-selection message. If the activation method asked for it,
        /// the unit is then refreshed after a five-second pause behind a busy overlay.
        /// </summary>
        private async void OrchCallToActivate(ServiceRequestSpecifier executeActivatePayload, TrexViewModel selectedTrex)
        {
            Tuple<bool, string> activationSuccess;
            // Read for the log line only; the decision below reads the connection flag again.
            var isDordanorConnected = DordanorConnectionInfo.IsConnectedToDordanor;
            _logger.Info("Is DORDANOR Connected : " + isDordanorConnected);

            var activateOnline = DordanorConnectionInfo.IsConnectedToDordanor && DordanorConnectionInfo.DORDANORUserIsLoggedIn;
            // An entered activation key is always used offline
            if (activateOnline && !string.IsNullOrEmpty(selectedTrex.ActivationKeyString))
                activateOnline = false;

            if (activateOnline)
                activationSuccess = await ActivateOnline(executeActivatePayload, selectedTrex);
            else
                activationSuccess = await ActivateDisconnected(executeActivatePayload, selectedTrex);

            // Item1 is false for request failures, timeouts, invalid keys and exceptions alike;
            // Item2 holds the text to log.
            if (!activationSuccess.Item1)
            {
                _logger.Info(activationSuccess.Item2);
                // Clears the shared refresh flag before leaving; the refresh below runs only on
                // success.
                _refreshAfterActiation = false;
                return;
            }

            _logger.Info(activationSuccess.Item2);
            // Update the history
            selectedTrex.Model.History.Add(new ChangeLog
            {
                LogDateTime = DateTime.Now,
                PlatformId = selectedTrex.Model.Id,
                PlatformType = PlatformType.Trex,
                ChangeDescription = ChangeLogMapper.MapToLocalDescription("Activation")
            });

            // Persists a second record to user settings. It stores the plain word "Activation",
            // while the history entry above holds the mapped local description.
            UpdateChangeLogs(selectedTrex.Model, "Activation");
            selectedTrex.IsSelected = true;
            // Posted through the dispatcher because this method runs on a background task and the
            // pane properties are bound to the view.
            Application.Current.Dispatcher.BeginInvoke(new Action(ShowContentPane));

            // We have to refresh because communicating via USB
            if (_refreshAfterActiation)
            {
                // Shows a busy overlay on the unit, waits five seconds, then asks the platform
                // manager to reload that unit by id. ConfigureAwait(false) lets the rest continue
                // on any thread.
                selectedTrex.DisplayBusyState(true, MainResources.PleaseWait,
                    MainResources.TrexListPopulatingTrexInfo);
                await Task.Delay(TimeSpan.FromSeconds(5));
                await _platformManager.RefreshPlatformByIdAsync(selectedTrex.Model.Id).ConfigureAwait(false);
            }

            // Reset so the next run starts with the flag cleared.
            _refreshAfterActiation = false;
        }

        /// <summary>
        /// Offline activation with a typed key, done in two requests. First the license manager
        /// verifies the key as entered, and its ResultContainer must be a bool. If the key is
        /// valid, it is stripped of dashes and sent to the orchestrator with the offline use case,
        /// racing a two-minute delay. Returns (true, success text) only when the orchestrator
        /// completes and reports the platform Activated; every other outcome returns false with the
        /// last message set.
        /// </summary>
        private async Task<Tuple<bool, string>> ActivateDisconnected(ServiceRequestSpecifier executeActivatePayload,
            TrexViewModel selectedTrex)
        {
            // Matches the two-minute countdown shown by LaunchProgressDialog.
            var timeout = TimeSpan.FromMinutes(2);
            var success = false;
            // Default failure text, with an empty detail in the format. It is replaced below when
            // the orchestrator returns a string reason.
            var msg = string.Format(UpgradeStudioResources.ActivationFailed, string.Empty);

            // Passed to both requests and to the delay; nothing in this method cancels it.
            var cancellationSource = new CancellationTokenSource();
            var activationSuccessful = new Tuple<bool, string>(success, msg);

            try
            {
                _logger.Info("Activate Disconnected");
                // Verification sends the key exactly as typed, dashes included.
                executeActivatePayload.ServiceRequestPayload = selectedTrex.ActivationKeyString;
                // Important! In platformLicenseManager horrible guts, the request asks if user is DORDANOR user or not. 
                DordanorConnectionInfo.DORDANORUser = new UpgradeStudioUser();

                var taskVerifyLicense = await _platformLicenseManager.VerifyLicenseAsync(executeActivatePayload,
                    cancellationSource.Token,
                    new Progress<ServiceRequestProgressResult>(ActivationProgressChanged));
                // A hard cast: a ResultContainer that is not a bool throws into the catch, and the
                // method returns failure.
                var isLicenseValid = (bool) taskVerifyLicense.ResultContainer;

                if (isLicenseValid)
                {
                    _logger.Info("Verifying key. Done. Valid");

                    // Remove dashes from the key                    
                    var pieces = selectedTrex.ActivationKeyString.Split('-');
                    var key = string.Empty;
                    foreach (var p in pieces)
                        key += p;

                    // Switches the same request object from verification to the offline activation
                    // use case. It keeps its GUID, so the dialog row and progress entry still
                    // match.
                    executeActivatePayload.UseCaseWorkItem = "EuActivatePlatformOffline";
                    executeActivatePayload.ServiceRequestPayload = key;
                    // Set the user account; 
                    executeActivatePayload.UserAccount = DordanorConnectionInfo.DORDANORUser;
                    // Resolve the Platform Id
                    executeActivatePayload.PlatformId = SetPlatformId(executeActivatePayload.PlatformId);
                    _logger.Info("Attempting to communicate to Trex unit for activation.");

                    var task = _orchestratorService.ExecuteOrchestratorAsync(executeActivatePayload,
                        cancellationSource.Token, new Progress<ServiceRequestProgressResult>(ActivationProgressChanged));

                    // The orchestrator task and the delay race, and whichever finishes first
                    // decides the branch below. In the timeout branch the orchestrator task is not
                    // awaited any further.
                    var completedTask = await Task.WhenAny(task, Task.Delay(timeout, cancellationSource.Token));

                    if (task == completedTask)
                    {
                        // Request Completed.
                        if (task.Result.RequestState != ServiceRequestState.Completed)
                        {
                            // Only a string ResultContainer is taken as the failure reason;
                            // otherwise the default text stays.
                            if (task.Result.ResultContainer is string)
                                msg = string.Format(UpgradeStudioResources.ActivationFailed,
                                    (string) task.Result.ResultContainer);
                            _logger.Info(msg + executeActivatePayload.PlatformId);

                            _progressDialogVm.SetReportItemToComplete(executeActivatePayload.ServiceRequestId.ToString(),
                                ProgressStatus.Failed);
                            // Chooses the dialog text by searching the lowercased message for the
                            // phrase invalid activation key. Any other reason shows the USB
                            // failure text.
                            _progressDialogVm.ShowMessage(msg.ToLower().Contains("invalid activation key")
                                ? UpgradeStudioResources.ActivationFailedInvalidKey
                                : UpgradeStudioResources.ActivationFailedUSB);
                        }
                        else
                        {
                            // A completed request carries the platform, and the cast throws into
                            // the catch if it does not. Success also requires the platform's state
                            // to be Activated; otherwise success stays false with the default
                            // text.
                            var plat = (IPlatform) task.Result.ResultContainer;
                            if (plat.ActivationState == PlatformActivationState.Activated)
                            {
                                success = true;
                                msg = UpgradeStudioResources.ActivationSuccessful;
                                _logger.Info(msg + executeActivatePayload.PlatformId);
                            }
                        }

                        // always refresh the trex after any result, in case activation supersedes
                        _refreshAfterActiation = true;
                    }
                    else
                    {
                        // Timeout path: the row is marked TimedOut rather than Failed, and the
                        // refresh flag is not set.
                        _logger.Error("Timeout occurred during activation.");
                        _progressDialogVm.SetReportItemToComplete(executeActivatePayload.ServiceRequestId.ToString(),
                            ProgressStatus.TimedOut);
                        _progressDialogVm.ShowMessage(UpgradeStudioResources.ActivationFailedTimeout);
                        msg = "Timeout occurred during activation.";
                    }
                }
                else
                {
                    // An invalid key returns failure without marking the dialog row or showing a
                    // message in this method.
                    _logger.Info("Verifying key. Done. Invalid");
                }
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }

            activationSuccessful = new Tuple<bool, string>(success, msg);
            return activationSuccessful;
        }

        /// <summary>
        /// Online activation through the orchestrator, using the DORDANOR user account and no key.
        /// It sends one request with the online use case, raced against a two-minute delay. Results
        /// are handled as in ActivateDisconnected, except that a failed request always shows the
        /// USB connection text, and the messages returned for logging are fixed English strings.
        /// </summary>
        private async Task<Tuple<bool, string>> ActivateOnline(ServiceRequestSpecifier executeActivatePayload,
            TrexViewModel selectedTrex)
        {            
            // Same two-minute limit as the disconnected path and the dialog countdown.
            var timeout = TimeSpan.FromMinutes(2);
            var success = false;
            var msg = string.Format(UpgradeStudioResources.ActivationFailed, string.Empty);
            var cancellationSource = new CancellationTokenSource();
            var activationSuccessful = new Tuple<bool, string>(success, msg);

            try
            {
                _logger.Info("Activate Online");
                // Set the activation service to be called.
                executeActivatePayload.UseCaseWorkItem = "EuActivatePlatform";
                // Set the user account; 
                executeActivatePayload.UserAccount = DordanorConnectionInfo.DORDANORUser;
                // Resolve the Platform Id
                executeActivatePayload.PlatformId = SetPlatformId(executeActivatePayload.PlatformId);
                
                _logger.Info("Attempting to communicate to Trex unit for activation.");

                var task =
                    _orchestratorService.ExecuteOrchestratorAsync(executeActivatePayload, cancellationSource.Token,
                        new Progress<ServiceRequestProgressResult>(ActivationProgressChanged));

                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, cancellationSource.Token));

                // A reference comparison: true only when the orchestrator request finished before
                // the delay.
                if (task == completedTask) // Completed
                {
                    if (task.Result.RequestState != ServiceRequestState.Completed)
                    {
                        // Only a string reason is appended to the failure text.
                        if (task.Result.ResultContainer is string)
                            msg = string.Format("Activation Failed! {0}", (string) task.Result.ResultContainer);
                        _logger.Info(msg + executeActivatePayload.PlatformId);
                        _progressDialogVm.SetReportItemToComplete(executeActivatePayload.ServiceRequestId.ToString(),
                            ProgressStatus.Failed);
                        _progressDialogVm.ShowMessage(UpgradeStudioResources.ActivationMakeSureTrexConnectedUSB);
                    }
                    else
                    {
                        // Throws into the catch if the container is not an IPlatform.
                        var plat = (IPlatform) task.Result.ResultContainer;
                        if (plat.ActivationState == PlatformActivationState.Activated)
                        {
                            success = true;
                            msg = "Activation Successful!";
                            _logger.Info(msg + executeActivatePayload.PlatformId);
                        }
                    }

                    // always refresh the trex after any result, in case activation supersedes
                    _refreshAfterActiation = true;
                }
                else // Timeout
                {
                    // Timeout: the row becomes TimedOut and the refresh flag is left unset.
                    _logger.Error("Timeout occurred during activation.");
                    msg = "Timeout occurred during activation.";
                    _progressDialogVm.SetReportItemToComplete(executeActivatePayload.ServiceRequestId.ToString(),
                        ProgressStatus.TimedOut);
                    _progressDialogVm.ShowMessage(UpgradeStudioResources.ActivationFailedTimeout);
                }
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }

            activationSuccessful = new Tuple<bool, string>(success, msg);
            return activationSuccessful;
        }

        /// <summary>
        /// Progress callback for both the verification and the activation request. It stores the
        /// request's latest percentage and pushes the recomputed overall value to the dialog, if
        /// one exists. A report for an id not yet in the dictionary adds it, because the indexer
        /// setter inserts missing keys.
        /// </summary>
        private void ActivationProgressChanged(ServiceRequestProgressResult progressResult)
        {
            double result;
            lock (_progressLock)
            {
                _activationRequestProgressResult[progressResult.ServiceRequestId] =
                    progressResult.PercentageCompleted;
                // ComputeForPercentageCompletion takes the same lock again. A lock is re-entrant
                // for the thread that holds it, so this does not block.
                result = ComputeForPercentageCompletion();
                // The dialog view model is null before the dialog is launched and after
                // CloseDialog.
                if (_progressDialogVm != null) _progressDialogVm.PercentageCompletion = result;
            }
        }

        /// <summary>
        /// The overall percentage is the sum of all entries divided by 100 per entry, times 100,
        /// which is their mean. Example: two runs at 50 and 100 give 150 / 200 * 100 = 75.
        /// </summary>
        private double ComputeForPercentageCompletion()
        {
            double activationReqCount = 0;
            double activationResultSum = 0;
            double computedResult = 0;

            lock (_progressLock)
            {
                activationReqCount = _activationRequestProgressResult.Count;

                activationResultSum = _activationRequestProgressResult.Sum(x => x.Value);

                computedResult = (activationResultSum / (100 * activationReqCount)) * 100;
            }

            return computedResult;
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. It builds the dialog and its view model
        /// for the given rows, hooks close, cancel and completion, and picks single or multiple
        /// wording by row count. It then starts a two-minute countdown and shows the dialog without
        /// blocking. Only after the dialog is shown does it increment _progressCtr and release the
        /// waiting activations, so no background task reports to _progressDialogVm before it
        /// exists.
        /// </summary>
        private void LaunchProgressDialog(List<ProgressReportItem> reportItems)
        {
            _progressDialog = new ProgressReportDialog2();
            // OnProgressReportDialogClose is handed to the dialog view model, which calls it when
            // the dialog should close.
            _progressDialogVm = new ProgressReportDialogViewModel(reportItems, OnProgressReportDialogClose);

            _progressDialogVm.OnCancelButtonClicked += OnProgressReportDialogCancel;
            _progressDialogVm.OnCompletion += ProgressReport_OnCompletion;
            _progressDialog.DataContext = _progressDialogVm;
            // Owned by the application's parent window, so WPF keeps it above that window.
            _progressDialog.Owner = ApplicationHandler.ParentWindow;
            _progressDialogVm.Title = UpgradeStudioResources.ActivationTitle;

            // More than one row uses the multi-unit wording; zero or one row uses the single-unit
            // wording.
            if (reportItems.Count > 1)
            {
                _progressDialogVm.ProgressDescription = UpgradeStudioResources.ActivationActivatingMultipleUnits;
            }
            else
            {
                _progressDialogVm.ProgressDescription = UpgradeStudioResources.ActivationActivatingSingleUnit;
            }

            _progressDialogVm.ProgressStatus = MainResources.DoNotUnplugUnit;

            // The timeout is 2 minutes.
            _progressDialogVm.ShowProcessingTime(new TimeSpan(0, 2, 0));
            _progressDialogVm.RunProcessingTimeCountDown();

            // Shows the application-wide background behind the dialog; CloseDialog collapses it
            // again.
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Visible);
            // Show, not ShowDialog, so the dispatcher keeps running and later queued calls such as
            // ShowContentPane and CloseDialog can execute.
            _progressDialog.Show();
            // Blocks ActivateSingleTrex until CloseDialog decrements it.
            _progressCtr++;
            // Releases one waiting ExecuteActivation for each unit's row: one for a single
            // activation, every selected unit's when activating all.
            foreach (var reportItem in reportItems)
                _launchProgDialogSemaphore.Release();
        }

        private void OnProgressReportDialogClose()
        {
            // Dispatcher because in async this can't be closed.
            Application.Current.Dispatcher.BeginInvoke(new Action(CloseDialog));             
        }

        /// <summary>
        /// Closes the dialog and drops both references, so the handlers that check
        /// _progressDialogVm for null stop updating it. Then it lowers the open-dialog counter.
        /// </summary>
        private void CloseDialog()
        {
            _progressDialog?.Close();
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Collapsed);
            _progressDialog = null;
            _progressDialogVm = null;
            _progressCtr--;
        }

        /// <summary>
        /// Completion text for the dialog: the plural format for more than one success, and the
        /// single format otherwise, including zero.
        /// </summary>
        private void ProgressReport_OnCompletion(int successCount)
        {
            lock (_progressLock)
            {
                if (_progressDialogVm != null)
                {
                    if (successCount > 1)
                        _progressDialogVm.ProgressStatus =
                            string.Format(UpgradeStudioResources.ActivationCompleteMany, successCount);
                    else
                        _progressDialogVm.ProgressStatus =
                            string.Format(UpgradeStudioResources.ActivationCompleteSingle, successCount);
                }
            }
        }

        /// <summary>
        /// Orchestrator completion handler. It acts only while a dialog is open and only for ids
        /// this model registered, so completions that arrive after CloseDialog are ignored. The
        /// entry is forced to 100 whatever the outcome, so a failed run still counts as finished in
        /// the overall percentage. Completed marks the row Completed, and every other state marks
        /// it Failed.
        /// </summary>
        private void OrchestratorService_OnExecuteRequestCompleted(Guid servicerequestId,
            ServiceRequestState state)
        {
            lock (_progressLock)
            {
                if (_progressDialogVm != null && _activationRequestProgressResult.Count > 0 &&
                    _activationRequestProgressResult.Keys.Contains(servicerequestId))
                {
                    _activationRequestProgressResult[servicerequestId] = 100;
                    switch (state)
                    {
                        case ServiceRequestState.Completed:
                            _progressDialogVm.SetReportItemToComplete(servicerequestId.ToString(),
                                ProgressStatus.Completed);
                            break;

                        default:
                            _progressDialogVm.SetReportItemToComplete(servicerequestId.ToString(),
                                ProgressStatus.Failed);
                            break;
                    }

                    // Recomputed inside the lock. For a single run whose entry is now 100, the
                    // dialog shows 100.
                    _progressDialogVm.PercentageCompletion = ComputeForPercentageCompletion();
                }
            }
        }

        /// <summary>
        /// There is no cancellation: the dialog's cancel button only shows a message, and running
        /// activations carry on.
        /// </summary>
        private void OnProgressReportDialogCancel()
        {
            MessageBox.Show(MainResources.MsgBoxUnableToCancelOperationTrex);
        }

        /// <summary>
        /// Decides what the pane shows for the current selection. If every selected unit lacks USB
        /// or a connection, a dedicated message replaces the form. Otherwise, when at least one
        /// unit is selected, the activate-all state is refreshed. No units shows the no-selection
        /// message, one unit shows the form headed by that unit's name, and two or more leave the
        /// pane visibilities as they were. Example: 3 selected with 3 counted gives the message; 3
        /// selected with 2 counted falls to the default case.
        /// </summary>
        private void DisplayActivationPane()
        {
            // The count check keeps an empty selection (0 == 0) out of this branch.
            if (nonUsbConnectionCount > 0 && SelectedTrexes.Count == nonUsbConnectionCount)
            {
                ContentMessagePlaceholder = MainResources.TrexListUnactivatedNonUsbSelection;
                ActivationPaneMessageVisibility = Visibility.Visible;
                ActivationPaneVisibility = Visibility.Collapsed;
                return;
            }

            if (SelectedTrexes.Count > 0) EnableActivateAll();

            switch (SelectedTrexes.Count)
            {
                case 0:
                    ContentMessagePlaceholder = MainResources.TrexListNotActivatedSelection;
                    ActivationPaneMessageVisibility = Visibility.Visible;
                    ActivationPaneVisibility = Visibility.Collapsed;
                    break;
                case 1:
                    ActivationFormHeader = SelectedTrexes[0].Model.Name + " " + MainResources.TrexUnitSelected;
                    ActivationPaneMessageVisibility = Visibility.Collapsed;
                    ActivationPaneVisibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets the unit's result area before each run so messages from an earlier attempt are
        /// not shown. It assigns a new collection rather than clearing the old one.
        /// </summary>
        private void ClearActivationValRes(TrexViewModel trexViewModel)
        {
            trexViewModel.OperationResultMessageVisibility = Visibility.Collapsed;
            trexViewModel.OperationResultMessage = new ObservableCollection<ValidationResult>();
        }

        /// <summary>
        /// Switches the list area to the loading pane with a warning icon and the given message,
        /// and clears the application busy flag. The two RaisePropertyChanged calls at the end
        /// notify the view even when the setters saw no change and raised nothing.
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
        /// Sets one unit's visibility from SelectedType: 0 shows every unit, 1 shows only
        /// unactivated units, 2 shows only activated units, and any other value, including the
        /// initial -1, shows the unit. Any unactivated unit also sets HasUnactivated, which this
        /// method never clears, and sets the pane's no-selection message.
        /// </summary>
        private void SetTrexVisibility(TrexViewModel trex)
        {
            switch (SelectedType)
            {
                case 0:
                    // Case 0 only changes a collapsed unit and leaves a visible one untouched.
                    if (trex.IsVisible == Visibility.Collapsed) trex.IsVisible = Visibility.Visible;
                    break;
                case 1:
                    if (trex.Model.ActivationState == PlatformActivationState.Activated)
                        trex.IsVisible = Visibility.Collapsed;
                    else
                        trex.IsVisible = Visibility.Visible;
                    break;
                case 2:
                    if (trex.Model.ActivationState == PlatformActivationState.Activated)
                        trex.IsVisible = Visibility.Visible;
                    else
                        trex.IsVisible = Visibility.Collapsed;
                    break;
                default:
                    trex.IsVisible = Visibility.Visible;
                    break;
            }

            if (trex.Model.ActivationState != PlatformActivationState.Activated)
            {
                HasUnactivated = true;
                ContentMessagePlaceholder = MainResources.TrexListNotActivatedSelection;
            }
        }

        /// <summary>
        /// Handles key-text changes with parameters [mask complete flag, unit]. It writes the flag
        /// only when it becomes true, or when a previously complete mask becomes incomplete, and
        /// then recomputes activate-all. A false over an already incomplete mask changes nothing.
        /// The casts throw if the array holds other types.
        /// </summary>
        private void IsTrexLicenseKeyCompleted(object[] parameters)
        {
            var isMaskCompleted = (bool) parameters[0];
            var trex = (TrexViewModel) parameters[1];

            if (trex != null)
            {
                // Equivalent to isMaskCompleted || trex.IsMaskCompleted.
                if (isMaskCompleted || (!isMaskCompleted && trex.IsMaskCompleted))
                {
                    trex.IsMaskCompleted = isMaskCompleted;
                    EnableActivateAll();
                }
            }
        }

        /// <summary>
        /// Enables activate-all for a logged-in user whatever the masks are. Otherwise the button
        /// is on if any selected unit's mask is complete, and off if none is. maskCtr counts
        /// incomplete masks seen before the first complete one, so it reaches SelectedTrexes.Count
        /// only when no mask is complete. Example: three units with the second complete stops
        /// maskCtr at 1 and turns the button on; an empty selection gives 0 == 0 and turns it off.
        /// </summary>
        private void EnableActivateAll()
        {
            if (DordanorConnectionInfo.DORDANORUserIsLoggedIn)
            {
                IsActivateAllEnabled = true;
                return;
            }

            var maskCtr = 0;

            foreach (var trex in SelectedTrexes)
            {
                if (trex.IsMaskCompleted)
                {
                    IsActivateAllEnabled = true;
                    break;
                }

                maskCtr++;
            }

            // Disable if all masks are invalid
            if (maskCtr == SelectedTrexes.Count)
                IsActivateAllEnabled = false;
        }

        private static object _lock = new object();

        /// <summary>
        /// Appends a change-log record to the user settings and saves them at once, creating the
        /// container and its list on first use. Failures are logged with the exception message and
        /// not rethrown, so a successful activation is not turned into a failure.
        /// </summary>
        private void UpdateChangeLogs(IPlatform model, string activityDescription)
        {
            try
            {
                var log = new ChangeLog
                {
                    ChangeDescription = activityDescription,
                    LogDateTime = DateTime.Now,
                    PlatformId = model.Id,
                    PlatformType = PlatformType.Trex
                };

                if (Settings.Default.PlatformChangeLogs == null)
                {
                    Settings.Default.PlatformChangeLogs = new TrexChangeLogs();
                    Settings.Default.PlatformChangeLogs.ChangeLogs = new List<ChangeLog>();
                }

                Settings.Default.PlatformChangeLogs.ChangeLogs.Add(log);
                // Save writes the whole settings store each time one record is added.
                Settings.Default.Save();
            }
            catch (Exception e)
            {
                _logger.Error("Failed to  update ChangeLogs:" + e.Message);
            }
        }

        /// <summary>
        /// Re-reads the DORDANOR login state, then updates IsLogged, the disconnected form's
        /// visibility and the pane message. HandleTrexSelection calls it once for each usable unit.
        /// </summary>
        public void RefreshOnLoginLogout()
        {
            _logger.Info("AP on login/logout");
            IsLogged = DordanorConnectionInfo.DORDANORUserIsLoggedIn;
            DisconnectedActivationVisibility = IsLogged ? Visibility.Collapsed : Visibility.Visible;
            UpdateActivationPaneMessage();
        }

        private void UpdateActivationPaneMessage()
        {
            var isConnectedToDordanor = DordanorConnectionInfo.IsConnectedToDordanor;

            // Three messages, chosen by the DORDANOR connection and whether the user is logged in. With
            // no DORDANOR connection, the plain enter-code text is always shown.
            if (!IsLogged && isConnectedToDordanor)
            {
                ActivationPaneMessage = UpgradeStudioResources.ActivationEnterActivationCodeOnDisconnected;
            }
            else if (IsLogged && isConnectedToDordanor)
            {
                ActivationPaneMessage = UpgradeStudioResources.ActivationEnterActivationCodeOnLoggedIn;
            }
            else
            {
                ActivationPaneMessage = UpgradeStudioResources.ActivationEnterActivationCode;
            }
        }

        /// <summary>
        /// Opens the default mail handler with a mailto link whose body contains SelectedTrexList.
        /// Newlines become %0D%0A, the URI-encoded carriage return and line feed, so the mail
        /// client shows line breaks. The address, subject and body resource texts are inserted as
        /// they are, with no further encoding. Any failure, such as no registered mail handler, is
        /// only logged.
        /// </summary>
        private void OpenLink()
        {
            try
            {
                var processedText = SelectedTrexList.Replace(Environment.NewLine, "%0D%0A");
                var startInfo = new ProcessStartInfo(string.Format("mailto:{0}?subject={1}&body={2}",
                    MainResources.ActivationEmailAddress, MainResources.ActivationEmailSubject,
                    string.Format(MainResources.ActivationEmailBody, processedText)));
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Opens the modal get-key dialog with this view model as its DataContext, so it binds to
        /// SerialNumberText and SelectedTrexList. When SelectedTrex is set, the title,
        /// serial-number label and SelectedTrexList are filled from the first entry of
        /// SelectedTrexes, resolved to a serial number by IpsDataResolver. SelectedTrexList is also
        /// the text OpenLink puts in the mail body.
        /// </summary>
        private void OpenActivationDialog()
        {
            var activationDialog = new ActivationDialog();
            activationDialog.Owner = ApplicationHandler.ParentWindow;
            activationDialog.DataContext = this;

            if (SelectedTrex != null)
            {
                activationDialog.Title = UpgradeStudioResources.ActivationDontHaveAnActivationCode + " " +
                                         IpsDataResolver.ResolveToSerialNumber(SelectedTrexes[0].Model.Id);
                SerialNumberText = UpgradeStudioResources.ActivattionYourSerialNumberIs;
                SelectedTrexList = IpsDataResolver.ResolveToSerialNumber(SelectedTrexes[0].Model.Id);
            }

            // ShowDialog blocks until the dialog closes.
            activationDialog.ShowDialog();
        }

        #endregion

        #region Props

        /// <summary>
        /// Starts at zero. Each ExecuteActivation waits here, and LaunchProgressDialog releases one
        /// count per report row.
        /// </summary>
        private readonly SemaphoreSlim _launchProgDialogSemaphore = new SemaphoreSlim(0);
        /// <summary>
        /// Guards the progress dictionary and the dialog updates made from progress and completion
        /// callbacks.
        /// </summary>
        private readonly object _progressLock = new object();
        private ILogger _logger;
        private IOrchestratorService _orchestratorService;
        private readonly IPlatformLicenseManager _platformLicenseManager;
        private List<IPlatform> _enrolledPlatforms;
        private List<IPlatform> _connectedPlatforms;
        /// <summary>
        /// Null until LaunchProgressDialog runs and again after CloseDialog; the callbacks check
        /// for null before using it.
        /// </summary>
        private ProgressReportDialogViewModel _progressDialogVm;
        private ProgressReportDialog2 _progressDialog;
        private Dictionary<Guid, double> _activationRequestProgressResult;
        /// <summary>
        /// Number of progress dialogs shown and not yet closed; ActivateSingleTrex does nothing
        /// while it is above zero.
        /// </summary>
        private int _progressCtr;
        private ObservableCollection<TrexViewModel> _trexVMs;

        /// <summary>
        /// Count of selected unactivated units that lack USB or a connection, set by
        /// HandleTrexSelection.
        /// </summary>
        private int nonUsbConnectionCount;
        /// <summary>
        /// Set by the activation methods after any completed orchestrator response, and read by
        /// OrchCallToActivate on success. It is shared by all runs on this instance.
        /// </summary>
        private bool _refreshAfterActiation;
        public const string TrexListLoadingPaneVisibilityPropertyName = "TrexListLoadingPaneVisibility";
        private Visibility _trexListLoadingPaneVisibility = Visibility.Visible;

        /// <summary>
        ///     Sets and gets the TrexListLoadingPaneVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility TrexListLoadingPaneVisibility
        {
            get { return _trexListLoadingPaneVisibility; }
            set
            {
                if (_trexListLoadingPaneVisibility == value) return;

                RaisePropertyChanging(TrexListLoadingPaneVisibilityPropertyName);
                _trexListLoadingPaneVisibility = value;
                RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
            }
        }

        public const string GenericMessagePlaceholderPropertyName = "GenericMessagePlaceholder";
        private string _genericMessagePlaceholder = "Loading Trex list...";

        /// <summary>
        ///     Sets and gets the GenericMessagePlaceholder property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string GenericMessagePlaceholder
        {
            get { return _genericMessagePlaceholder; }
            set
            {
                if (_genericMessagePlaceholder == value) return;

                RaisePropertyChanging(GenericMessagePlaceholderPropertyName);
                _genericMessagePlaceholder = value;
                RaisePropertyChanged(GenericMessagePlaceholderPropertyName);
            }
        }

        public const string ContentMessagePlaceholderPropertyName = "ContentMessagePlaceholder";
        private string _contentMessagePlaceholder = "";

        /// <summary>
        ///     Sets and gets the ContentMessagePlaceholder property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string ContentMessagePlaceholder
        {
            get { return _contentMessagePlaceholder; }
            set
            {
                if (_contentMessagePlaceholder == value) return;

                RaisePropertyChanging(ContentMessagePlaceholderPropertyName);
                _contentMessagePlaceholder = value;
                RaisePropertyChanged(ContentMessagePlaceholderPropertyName);
            }
        }

        public const string GenericMessageIsBusyIconVisibilityPropertyName = "GenericMessageIsBusyIconVisibility";
        private Visibility _genericMessageIsBusyIconVisibility = Visibility.Collapsed;

        /// <summary>
        ///     Sets and gets the GenericMessageIsBusyIconVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility GenericMessageIsBusyIconVisibility
        {
            get { return _genericMessageIsBusyIconVisibility; }
            set
            {
                if (_genericMessageIsBusyIconVisibility == value) return;

                RaisePropertyChanging(GenericMessageIsBusyIconVisibilityPropertyName);
                _genericMessageIsBusyIconVisibility = value;
                RaisePropertyChanged(GenericMessageIsBusyIconVisibilityPropertyName);
            }
        }

        public const string GenericMessageWarningIconVisibilityPropertyName = "GenericMessageWarningIconVisibility";
        private Visibility _genericMessageWarningIconVisibility = Visibility.Collapsed;

        /// <summary>
        ///     Sets and gets the GenericMessageWarningIconVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility GenericMessageWarningIconVisibility
        {
            get { return _genericMessageWarningIconVisibility; }
            set
            {
                if (_genericMessageWarningIconVisibility == value) return;

                RaisePropertyChanging(GenericMessageWarningIconVisibilityPropertyName);
                _genericMessageWarningIconVisibility = value;
                RaisePropertyChanged(GenericMessageWarningIconVisibilityPropertyName);
            }
        }

        public const string TrexListPaneVisibilityPropertyName = "TrexListPaneVisibility";
        private Visibility _trexListPaneVisibility;

        /// <summary>
        ///     Sets and gets the TrexListPaneVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility TrexListPaneVisibility
        {
            get { return _trexListPaneVisibility; }
            set
            {
                if (_trexListPaneVisibility == value) return;

                RaisePropertyChanging(TrexListPaneVisibilityPropertyName);
                _trexListPaneVisibility = value;
                RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
            }
        }

        public const string ActivationPaneVisibilityPropertyName = "ActivationPaneVisibility";
        private Visibility _activationPaneVisibility = Visibility.Collapsed;

        /// <summary>
        ///     Sets and gets the ActivationPaneVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility ActivationPaneVisibility
        {
            get { return _activationPaneVisibility; }
            set
            {
                if (_activationPaneVisibility == value) return;

                _activationPaneVisibility = value;
                RaisePropertyChanged(ActivationPaneVisibilityPropertyName);
            }
        }

        public const string SelectedTrexPropertyName = "SelectedTrex";
        private TrexViewModel _selectedTrexViewModel;

        /// <summary>
        ///     Sets and gets the SelectedTrex property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public TrexViewModel SelectedTrex
        {
            get { return _selectedTrexViewModel; }
            set
            {
                if (_selectedTrexViewModel == value) return;

                RaisePropertyChanging(SelectedTrexPropertyName);
                _selectedTrexViewModel = value;
                RaisePropertyChanged(SelectedTrexPropertyName);
            }
        }

        public const string SelectedTrexesPropertyName = "SelectedTrexes";
        private ObservableCollection<TrexViewModel> _selectedTrexesVMs = new ObservableCollection<TrexViewModel>();

        /// <summary>
        ///     Sets and gets the SelectedTrexes property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public ObservableCollection<TrexViewModel> SelectedTrexes
        {
            get { return _selectedTrexesVMs; }
            set
            {
                if (_selectedTrexesVMs == value) return;

                RaisePropertyChanging(SelectedTrexesPropertyName);
                _selectedTrexesVMs = value;
                RaisePropertyChanged(SelectedTrexesPropertyName);
            }
        }

        public const string IsFilterEnabledName = "IsFilterEnabled";
        private bool _isFilterEnabled = true;

        /// <summary>
        /// Unlike the other setters here, this one raises its events on every set, even when the
        /// value is unchanged.
        /// </summary>
        public bool IsFilterEnabled
        {
            get { return _isFilterEnabled; }
            set
            {
                RaisePropertyChanging(IsFilterEnabledName);
                _isFilterEnabled = value;
                RaisePropertyChanged(IsFilterEnabledName);
            }
        }

        public const string SelectedTypePropertyName = "SelectedType";
        /// <summary>
        /// -1 matches none of the numbered cases in SetTrexVisibility, so until it is set every
        /// unit is shown.
        /// </summary>
        private int _selectedType = -1;

        /// <summary>
        ///     Sets and gets the SelectedType property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public int SelectedType
        {
            get { return _selectedType; }
            set
            {
                if (_selectedType == value) return;

                RaisePropertyChanging(SelectedTypePropertyName);
                _selectedType = value;
                RaisePropertyChanged(SelectedTypePropertyName);
            }
        }

        public const string AvailableUpdatesNotificationVisibilityPropertyName = "AvailableUpdatesNotificationVisibility";
        private Visibility _availableUpdatesNotificationVisibility = Visibility.Collapsed;

        /// <summary>
        ///     Sets and gets the AvailableUpdatesNotificationVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility AvailableUpdatesNotificationVisibility
        {
            get { return _availableUpdatesNotificationVisibility; }
            set
            {
                if (_availableUpdatesNotificationVisibility == value) return;

                RaisePropertyChanging(AvailableUpdatesNotificationVisibilityPropertyName);
                _availableUpdatesNotificationVisibility = value;
                RaisePropertyChanged(AvailableUpdatesNotificationVisibilityPropertyName);
            }
        }

        public const string AvailableUpdatesTotalCountPropertyName = "AvailableUpdatesTotalCount";
        private int _availUpdateTotal = 0;

        public int AvailableUpdatesTotalCount
        {
            get { return _availUpdateTotal; }
            set
            {
                if (_availUpdateTotal == value) return;

                RaisePropertyChanging(AvailableUpdatesTotalCountPropertyName);
                _availUpdateTotal = value;
                RaisePropertyChanged(AvailableUpdatesTotalCountPropertyName);
            }
        }

        public const string HasUnactivatedPropertyName = "HasUnactivated";
        private bool _hasUnactivated;

        public bool HasUnactivated
        {
            get { return _hasUnactivated; }
            set
            {
                if (_hasUnactivated == value) return;

                RaisePropertyChanging(HasUnactivatedPropertyName);
                _hasUnactivated = value;
                RaisePropertyChanged(HasUnactivatedPropertyName);
            }
        }

        public const string FirstTrexIsLoadedPropertyName = "FirstTrexIsLoaded";
        private bool _firstTrexIsLoaded;

        public bool FirstTrexIsLoaded
        {
            get { return _firstTrexIsLoaded; }
            set
            {
                if (_firstTrexIsLoaded == value) return;

                RaisePropertyChanging(FirstTrexIsLoadedPropertyName);
                _firstTrexIsLoaded = value;
                RaisePropertyChanged(FirstTrexIsLoadedPropertyName);
            }
        }

        public const string IsActivateAllEnabledPropertyName = "IsActivateAllEnabled";
        private bool _isActivateAllEnabled;

        public bool IsActivateAllEnabled
        {
            get { return _isActivateAllEnabled; }
            set
            {
                if (_isActivateAllEnabled == value) return;

                RaisePropertyChanging(IsActivateAllEnabledPropertyName);
                _isActivateAllEnabled = value;
                RaisePropertyChanged(IsActivateAllEnabledPropertyName);
            }
        }

        public const string IsTrexListBusyPropertyName = "IsTrexListBusy";
        private bool _isTrexListBusy;

        public bool IsTrexListBusy
        {
            get { return _isTrexListBusy; }
            set
            {
                if (_isTrexListBusy == value) return;

                RaisePropertyChanging(IsTrexListBusyPropertyName);
                _isTrexListBusy = value;
                RaisePropertyChanged(IsTrexListBusyPropertyName);
            }
        }

        public const string BusyTrexCountPropertyName = "BusyTrexCount";
        private int _busyTrexCount;

        public int BusyTrexCount
        {
            get { return _busyTrexCount; }
            set
            {
                if (_busyTrexCount == value) return;

                RaisePropertyChanging(BusyTrexCountPropertyName);
                _busyTrexCount = value;
                RaisePropertyChanged(BusyTrexCountPropertyName);
            }
        }

        public const string ActivationPaneMessagePropertyName = "ActivationPaneMessage";
        private string _activationPaneMessage = string.Empty;

        /// <summary>
        ///     Sets and gets the ActivationPaneMessage property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string ActivationPaneMessage
        {
            get { return _activationPaneMessage; }
            set
            {
                if (_activationPaneMessage == value) return;

                RaisePropertyChanging(ActivationPaneMessagePropertyName);
                _activationPaneMessage = value;
                RaisePropertyChanged(ActivationPaneMessagePropertyName);
            }
        }

        public const string IsLoggedPropertyName = "IsLogged";
        private bool _isLogged;

        /// <summary>
        ///     Sets and gets the IsLogged property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsLogged
        {
            get { return _isLogged; }
            set
            {
                if (_isLogged == value) return;

                RaisePropertyChanging(IsLoggedPropertyName);
                _isLogged = value;
                RaisePropertyChanged(IsLoggedPropertyName);
            }
        }

        public const string SelectedTrexListPropertyName = "SelectedTrexList";
        private string _selectedTrexList = string.Empty;

        /// <summary>
        ///     Sets and gets the SelectedTrexList property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string SelectedTrexList
        {
            get { return _selectedTrexList; }
            set
            {
                if (_selectedTrexList == value) return;

                _selectedTrexList = value;
                RaisePropertyChanged(SelectedTrexListPropertyName);
            }
        }

        private Visibility _disconnectedActivationVisibility;

        /// <summary>
        ///     Sets and gets the DisconnectedActivationVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility DisconnectedActivationVisibility
        {
            get { return _disconnectedActivationVisibility; }

            set
            {
                if (_disconnectedActivationVisibility == value) return;

                // The property name is passed as a literal, because this property has no name
                // constant.
                RaisePropertyChanging("DisconnectedActivationVisibility");
                _disconnectedActivationVisibility = value;
                RaisePropertyChanged("DisconnectedActivationVisibility");
            }
        }

        public const string ActivationPaneMessageVisibilityPropertyName = "ActivationPaneMessageVisibility";
        private Visibility _activationPaneMessageVisibility;

        /// <summary>
        ///     Sets and gets the ActivationPaneMessageVisibility property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Visibility ActivationPaneMessageVisibility
        {
            get { return _activationPaneMessageVisibility; }
            set
            {
                if (_activationPaneMessageVisibility == value) return;

                _activationPaneMessageVisibility = value;
                RaisePropertyChanged(ActivationPaneMessageVisibilityPropertyName);
            }
        }

        public const string SerialNumberTextPropertyName = "SerialNumberText";
        private string _serialNumberText = string.Empty;

        /// <summary>
        ///     Sets and gets the SerialNumberText property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string SerialNumberText
        {
            get { return _serialNumberText; }
            set
            {
                if (_serialNumberText == value) return;

                RaisePropertyChanging(SerialNumberTextPropertyName);
                _serialNumberText = value;
                RaisePropertyChanged(SerialNumberTextPropertyName);
            }
        }

        public const string ActivationFormHeaderPropertyName = "ActivationFormHeader";
        private string _activationFormHeader = string.Empty;

        /// <summary>
        ///     Sets and gets the ActivationFormHeader property.
        ///     Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public string ActivationFormHeader
        {
            get { return _activationFormHeader; }
            set
            {
                if (_activationFormHeader == value) return;

                _activationFormHeader = value;
                RaisePropertyChanged(ActivationFormHeaderPropertyName);
            }
        }

        private readonly IPlatformManager _platformManager;

        public RelayCommand<TrexViewModel> ActivateCommand { get; private set; }
        public RelayCommand ActivateAllCommand { get; private set; }
        public RelayCommand GetActivationKeyCommand { get; private set; }
        public RelayCommand<IList> ChangeTrexSelectionCommand { get; private set; }
        public RelayCommand ChangeTrexTypeSelectionCommand { get; private set; }

        public RelayCommand OpenLinkCommand { get; private set; }
        public RelayCommand<object[]> ChangeTextCommand { get; private set; }

        #endregion
    }
}
