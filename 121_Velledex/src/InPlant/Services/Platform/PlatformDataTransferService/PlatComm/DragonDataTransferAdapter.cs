using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.LargeDataTransfer;

namespace Velledex.InPlant.Services.Platform.PlatformDataTransferService.PlatComm
{
    /// <summary>
    /// DragonDataTransferAdapter is an adapter implementing the IPlatformDataTransferService. 
    /// It is used to transfer data through Platform Communication
    /// </summary>
    public class DragonDataTransferAdapter : IPlatformDataTransferService
    {
        private ILogger _logger;
        private readonly object _syncRoot;

        // Key: .NET Task representing async operation
        // Value: Platform Comm async operation
        private readonly Dictionary<Task, IAsyncOperation> _taskToOperationMap;

        private ILargeDataTransfer _requestSender;

        /// <summary>
        /// Default initialization
        /// </summary>
        /// <param name="ldtAppId">The Large Data Transfer Application ID to pass to Dragon InPlant</param>
        public DragonDataTransferAdapter(string ldtAppId)
        {
            // The field is always null here, since a new instance has not set it yet, so a sender
            // is always created.
            if (_requestSender == null)
            {
                _requestSender = new TransferRequestSender(ldtAppId);
            }

            _syncRoot = new object();
            _taskToOperationMap = new Dictionary<Task, IAsyncOperation>();
        }

        /// <summary>
        /// Transfers data between two endpoints using the Platform Communications Large Data Transfer Service Library.  
        /// </summary>
        /// <param name="serviceSpecifier">The data transfer operation specifier</param>
        /// <param name="cancellationToken">A cancellation token which can be used to cancel the data transfer operation</param>
        /// <param name="progress">A service progress reporting instance</param>
        /// <returns>An awaitable Task representing the asynchronous data transfer operation</returns>
        public Task<DataTransferServiceResult> TransferAsync(DataTransferServiceSpecifier serviceSpecifier,
                                                             CancellationToken cancellationToken,
                                                             IProgress<TransferProgressResult> progress)
        {
            if (serviceSpecifier == null)
            {
                throw new ArgumentNullException(nameof(serviceSpecifier));
            }

            // Capture the returned task so the data transfer operation can be controlled using this task's instance.
            var tcs = new TaskCompletionSource<DataTransferServiceResult>();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    RequestSpecifier<TransferTopicData> transferSpecifier = LargeDataTransferSpecifierBuilder.Build(serviceSpecifier.ContentIdentifier,
                                                                                                                    serviceSpecifier.SourceLocation,
                                                                                                                    serviceSpecifier.TargetLocation,
                                                                                                                    serviceSpecifier.Destination);

                    // The completion callback is empty because completion is observed by the task
                    // below, which blocks in EndTransfer rather than reacting to the callback.
                    IAsyncOperation op = _requestSender.BeginTransfer(transferSpecifier, (IAsyncOperation ar) => { }, null);

                    // IMPORTANT:  We need to register the cancellationTokenRegistration WITHIN the scope of the BeginTransfer method call, otherwise the
                    // closure we set-up will be removed before the cancellation token can be invoked.
                    var cancellationTokenRegistration = cancellationToken.Register(() => _requestSender.Cancel(op));
                    // The task is created unstarted, so it runs only once the map and progress
                    // wiring are complete. It then occupies a thread while EndTransfer blocks
                    // until the transfer ends.
                    var task = new Task(() =>
                    {
                        // Stop the client and set the result.
                        LargeDataTransferResult platformCommResult = _requestSender.EndTransfer(op);
                        // Disposing the registration after EndTransfer means a cancellation
                        // requested later no longer calls Cancel on the finished operation.
                        cancellationTokenRegistration.Dispose();  // Cleans up closure related to registered cancellation token if operation completes normally
                        lock (_syncRoot)
                        {
                            // Single relies on each operation being keyed under exactly one task.
                            // The entry is added before the completion task starts, so it is
                            // present by the time this lookup runs.
                            Task completedTask = _taskToOperationMap.Single(kvp => kvp.Value == op).Key;
                            _taskToOperationMap.Remove(completedTask);
                        }

                        // A transfer the platform reports as cancelled completes the returned task
                        // as cancelled. Every other final state, failures included, produces a
                        // result whose IsSuccessful and exception fields carry the outcome.
                        if (platformCommResult.TransferState == LargeDataTransferState.Cancelled)
                        {
                            tcs.TrySetCanceled();
                        }
                        else
                        {
                            tcs.TrySetResult(new DataTransferServiceResult
                            {
                                IsSuccessful = platformCommResult.Status.IsSuccessful,
                                ExceptionMessage = platformCommResult.Exception?.Message,
                                ExceptionType = platformCommResult.Exception?.GetType().Name
                            });
                        }
                    });

                    // The map entry must exist before task.Start, or the lookup in the completion
                    // task could run first and find nothing, making Single throw.
                    lock (_syncRoot)
                    {
                        _taskToOperationMap.Add(tcs.Task, op);
                    }

                    if (progress != null)
                    {
                        op.StateChanged += (sender, args) =>
                        {
                            // State types not listed below are reported as Initial.
                            DataTransferState progressState = DataTransferState.Initial;
                            switch (args.State.Type)
                            {
                                case AsyncOperationStateType.Paused:
                                    progressState = DataTransferState.Paused;
                                    break;
                                case AsyncOperationStateType.Cancelled:
                                    progressState = DataTransferState.Cancelled;
                                    break;
                                case AsyncOperationStateType.Running:
                                    progressState = DataTransferState.Transferring;
                                    break;
                                case AsyncOperationStateType.Completed:
                                    progressState = DataTransferState.Completed;
                                    break;
                            }

                            // The content identifier is reused as the progress message, so callers
                            // can tell parallel transfers apart.
                            progress.Report(new TransferProgressResult
                            {
                                TransferMessage = serviceSpecifier.ContentIdentifier,
                                PercentCompleted = args.State.Progress,
                                TransferState = progressState
                            });
                        };
                    }

                    // Starting the task last means StateChanged and the map entry are both in
                    // place before EndTransfer can return.
                    task.Start();
                }
                catch (Exception ex)
                {
                    // Failures while building or starting the transfer fault the returned task
                    // instead of escaping the background thread. TrySet leaves an already
                    // completed task unchanged.
                    tcs.TrySetException(ex);
                }
            });

            // The task is returned at once. Validation of serviceSpecifier above is the only
            // failure thrown synchronously.
            return tcs.Task;
        }

        /// <summary>
        /// Pauses the transfer that the task returned by TransferAsync stands for; the same task
        /// completes when the transfer ends.
        /// </summary>
        public Task<DataTransferServiceResult> PauseTransferAsync(Task<DataTransferServiceResult> task)
        {
            _requestSender.Pause(GetOperation(task));
            return task;
        }

        /// <summary>
        /// Resumes the paused transfer that the task returned by TransferAsync stands for.
        /// </summary>
        public Task<DataTransferServiceResult> ResumeTransferAsync(Task<DataTransferServiceResult> task)
        {
            _requestSender.Resume(GetOperation(task));
            return task;
        }

        private IAsyncOperation GetOperation(Task task)
        {
            lock (_syncRoot)
            {
                IAsyncOperation op;
                if (task == null || !_taskToOperationMap.TryGetValue(task, out op))
                {
                    throw new InvalidOperationException("The task is not a running transfer of this service");
                }

                return op;
            }
        }

        public void Dispose()
        {
            // Note that no exception is thrown if the LDT async operations are no longer running at this point.
            List<IAsyncOperation> ldtOperations = new List<IAsyncOperation>();
            // Copy the operations under the lock and cancel them outside it, because the
            // completion tasks take the same lock to remove their entries.
            lock (_syncRoot)
            {
                ldtOperations.AddRange(_taskToOperationMap.Values);
            }

            foreach (IAsyncOperation op in ldtOperations)
            {
                try
                {
                    // Cancelling one operation must not stop the others from being cancelled, so
                    // any exception is ignored.
                    _requestSender.Cancel(op);
                }
                catch
                {
                    // It is acceptable that there could be an exception or any other action.
                }
            }
        }
    }
}
