/*
 * Runs a plugin workflow under one profile and platform, reports progress through a
 * caller-supplied callback and a log, and maps the outcome to WorkflowResult. Each run reports a
 * start at 0%, then either completion at the maximum percentage or a reset to 0% on cancellation
 * or failure. A single CancellationTokenSource field is replaced at the start of each run, and
 * Cancel signals and clears it under the same lock, so cancellation reaches only the most recently
 * started run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.Dragon.FileTransferUtility.App.Api.Platforms;
using Velledex.Dragon.FileTransferUtility.App.Api.Workflows;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Workflows
{
    internal sealed class WorkflowRunner
    {
        #region Constructors

        internal WorkflowRunner(Action<ProgressResult> progressNotifier, ILog log)
        {
            if (progressNotifier == null)
                throw new ArgumentNullException("progressNotifier");
            if (log == null)
                throw new ArgumentNullException("log");

            _progressNotifier = progressNotifier;
            _log = log;
        }

        #endregion

        #region Operations

        internal async Task<WorkflowResult> RunWorkflowAsync(
            WorkflowBase workflow,
            Profile profile,
            Platform platform)
        {
            // A fresh source is created for each run, and the lock keeps this assignment from
            // interleaving with Cancel's check-and-clear.
            lock (_cancelSyncObject)
                _tokenSource = new CancellationTokenSource();

            _progressNotifier(new ProgressResult
            {
                Message = string.Format("The workflow '{0}' is started", profile.ProfileUserFriendlyName),
                TotalProgress = 0, //percent
                State = State.Initial
            });
            _log.Info(string.Format("The workflow '{0}' is started", profile.ProfileUserFriendlyName));

            try
            {
                // ConfigureAwait(false) lets everything after this await, including the later
                // notifier calls, run off the caller's synchronization context.
                await workflow.RunAsync(new OperationContext(profile, platform, _log, _tokenSource.Token),
                    new ProgressEx<ProgressResult>(_progressNotifier)).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is not a failure: progress is reset to 0 with State.Initial and
                // Cancelled is returned.
                _log.Warn(string.Format("The workflow '{0}' is canceled", profile.ProfileUserFriendlyName));
                _progressNotifier(new ProgressResult
                {
                    Message = string.Format("The workflow '{0}' is canceled", profile.ProfileUserFriendlyName),
                    TotalProgress = 0, //percent
                    State = State.Initial
                });
                return WorkflowResult.Cancelled;
            }
            catch (ApplicationException ex)
            {
                _log.Error(string.Format("The workflow '{0}' is failed: {1}",
                    profile.ProfileUserFriendlyName, ex.Message));
                _progressNotifier(new ProgressResult
                {
                    Message = string.Format("The workflow '{0}' is failed", profile.ProfileUserFriendlyName),
                    AdditionalInformation = ex.Message,
                    TotalProgress = 0, //percent
                    State = State.Failed
                });
                return WorkflowResult.Failed;
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Occurred unhandled exception in workflow '{0}': {1}",
                    profile.ProfileUserFriendlyName, ex.Message));
                _progressNotifier(new ProgressResult
                {
                    Message = string.Format("Occurred unhandled exception in workflow '{0}'", profile.ProfileUserFriendlyName),
                    AdditionalInformation = ex.Message,
                    TotalProgress = 0, //percent
                    State = State.Failed
                });
                // Unlike the cases above, unknown exceptions propagate after being reported, so
                // the returned task faults rather than yielding a result.
                throw;
            }

            // Reached only when the workflow finished without throwing.
            _progressNotifier(new ProgressResult
            {
                Message = string.Format("The workflow '{0}' is finished", profile.ProfileUserFriendlyName),
                TotalProgress = ProgressResult.MaxPercentage,
                State = State.Completed
            });
            _log.Info(string.Format("The workflow '{0}' is finished", profile.ProfileUserFriendlyName));
            return WorkflowResult.Completed;
        }

        internal void Cancel()
        {
            // With no run started, or after an earlier Cancel cleared the field, this does
            // nothing, and clearing the field makes a repeated call a no-op.
            lock (_cancelSyncObject)
            {
                if (_tokenSource != null)
                {
                    _tokenSource.Cancel();
                    _tokenSource = null;
                }
            }
        }
        #endregion

        #region Fields

        private readonly object _cancelSyncObject = new object();
        private readonly Action<ProgressResult> _progressNotifier;
        private readonly ILog _log;
        /// <summary>
        /// Set by RunWorkflowAsync and cleared by Cancel, both under _cancelSyncObject.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        #endregion
    }
}
