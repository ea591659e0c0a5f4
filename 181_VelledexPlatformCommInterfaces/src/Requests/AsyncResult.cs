/*
 * Tracks one asynchronous request. The caller calls Begin with a callback, user state and an
 * optional initialization action; that action runs on a new background thread. Later, some party
 * calls Complete with the result or an exception. Only the first Complete counts: it stores the
 * outcome, sets the wait handle and then invokes the callback outside the lock. End blocks until
 * completion, closes the handle and either rethrows the stored exception or returns the result.
 */
using System;
using System.Threading;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    public class AsyncResult<TTopicData, TTopicResult> : IAsyncOperation
    {
        #region Properties/Variables/...

        #region Delegates

        public event EventHandler<AsyncOperationStateChangedEventArgs> StateChanged;

        #endregion

        #region Attributes

        readonly object _syncRoot = new object();
        readonly ILog _log = LogManager.Logger;
        /// <summary>
        /// Starts unset. Complete sets it at most once, and End closes it, so the handle is closed
        /// once End returns.
        /// </summary>
        private readonly ManualResetEvent _asyncWaitHandle = new ManualResetEvent(false);

        AsyncOperationCallback _asyncCallback;
        RequestResult<TTopicResult> _result;
        Exception _exception;

        #endregion

        #endregion

        #region Methods

        #region Constructor(s)

        public AsyncResult(RequestSpecifier<TTopicData> requestSpecifier)
        {
            if (requestSpecifier == null)
            {
                throw new ArgumentNullException("requestSpecifier");
            }

            RequestSpecifier = requestSpecifier;
        }

        #endregion

        #region IAsyncOperation Members

        public RequestSpecifier<TTopicData> RequestSpecifier { get; private set; }
        /// <summary>
        /// The object passed to Begin; SetState also uses it as the event sender instead of this.
        /// </summary>
        public Object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return _asyncWaitHandle; } }
        public bool CompletedSynchronously { get; private set; }
        public bool IsCompleted { get; private set; }
        /// <summary>
        /// Set by the ExecAsync callback when the initialization thread finishes, whether it
        /// succeeded or threw. Stays false when Begin receives no initialization action.
        /// </summary>
        public bool BeginCompleted { get; private set; }

        /// <summary>
        /// Returns at once. A successful initialization does not complete the operation, and with
        /// no initialization nothing starts, so completion always depends on a Complete call.
        /// </summary>
        public IAsyncOperation Begin(AsyncOperationCallback asyncCallback, object state, Action<RequestSpecifier<TTopicData>> initialization)
        {
            // Save caller's callback
            _asyncCallback = asyncCallback;

            // Save caller's state
            AsyncState = state;

            // Exec initialization
            if (initialization != null)
            {
                ExecAsync(initialization, RequestSpecifier, ar => BeginCompleted = true);
                // Initialization results will be reported via completing this (AsyncResult) instance.
                // _asyncCallback is called on AsyncResult.Complete
            }

            // Return the IAsyncResult object
            return this;
        }

        /// <summary>
        /// Wait until operation has completed.  Then,
        /// return the result or exception.
        /// </summary>
        public RequestResult<TTopicResult> End()
        {
            if (!IsCompleted)
            {
                // No timeout: if Complete is never called, End waits forever.
                _asyncWaitHandle.WaitOne();
            }

            lock (_syncRoot)
            {
                // Uses the same lock Complete holds around Set, so closing can't interleave with a
                // first completion.
                _asyncWaitHandle.Close();
            }

            if (_exception != null)
            {
                // If the operation failed, the exception must be thrown:
                // It's just what callers expect.
                throw _exception;
            }

            // Null when Complete received a null result and no exception.
            return _result;
        }

        #endregion

        /// <summary>
        /// Set the completion result and call the caller's callback if
        /// there is one.
        /// </summary>
        public void Complete(RequestResult<TTopicResult> result, Exception exception = null, bool completedSynchronously = false)
        {
            // Records whether this call won. Later calls change nothing and run no callback, e.g.
            // Complete(r1) then Complete(null, ex) leaves End returning r1.
            var isWeFirst = false;

            // Mark as completed; remember if we're first;
            // Remember the result or exception too.
            lock (_syncRoot)
            {
                if (!IsCompleted)
                {
                    _result = result;
                    _exception = exception;
                    CompletedSynchronously = completedSynchronously;
                    CompletedSynchronously = completedSynchronously;
                    isWeFirst = true;

                    IsCompleted = true; // Setting this must be last!

                    _asyncWaitHandle.Set();
                }
            }

            if (isWeFirst)
            {
                // Runs after the lock is released, so a slow or blocking callback doesn't hold
                // _syncRoot against End or other Complete calls.
                MakeCallback();
            }
        }

        public void SetState(AsyncOperationState state)
        {
            if(state == null)
            {
                throw new ArgumentNullException("state");
            }

            // Handler exceptions are logged and swallowed. A throwing handler skips any later
            // handlers in the invocation list, but the exception never reaches the caller of
            // SetState.
            if (StateChanged != null)
            {
                try
                {
                    StateChanged(AsyncState, new AsyncOperationStateChangedEventArgs(state));
                }
                catch (Exception ex)
                {
                    _log.Error("Error on state changed handling {0}", ex);
                }
            }
        }

        #region Private methods

        private void ExecAsync(Action<RequestSpecifier<TTopicData>> asyncAction, RequestSpecifier<TTopicData> parameter, AsyncCallback callback)
        {
            // Each call starts a dedicated background thread, so a pending initialization doesn't
            // keep the process alive.
            new Thread(() =>
            {
                try
                {
                    asyncAction(parameter);
                }
                catch (TopicNotResolvedException ex)
                {
                    // A failure completes the operation with the exception, so End rethrows it.
                    Complete(null, ex);
                    // Logged at trace level, unlike other failures, which are logged as errors.
                    _log.Trace("An exception is caught while executing an action: {0}", ex);
                }
                catch (Exception ex)
                {
                    Complete(null, ex);
                    _log.Error("An exception is caught while executing an action: {0}", ex);
                }

                // Reached after success or a caught failure, so BeginCompleted becomes true either
                // way.
                callback(null);
            })
            {
                // E.g. with string and int type arguments the name is "AsyncResult<System.String,
                // System.Int32>: ExecAsync".
                Name = string.Format("AsyncResult<{0}, {1}>: ExecAsync", typeof(TTopicData), typeof(TTopicResult)),
                IsBackground = true,
            }.Start(); 
        }

        private void MakeCallback()
        {
            // If caller provided a callback, call it
            if (_asyncCallback != null)
            {
                try
                {
                    _asyncCallback(this);
                }
                catch(Exception ex)
                {
                    // A callback that calls End and lets the rethrown stored exception escape
                    // produces this same object, so it is logged as an unhandled request failure.
                    // Any other exception is logged as an error. Neither is rethrown, so Complete
                    // never throws because of the callback.
                    if (ex == _exception)
                    {
                        _log.Warn("The request exception wasn't handled: {0}", ex);
                    }
                    else
                    {
                        _log.Error("Async operation callback error {0}", ex);
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
