/*
 * Wraps a session dispatcher as a large-data transfer service: callers start, pause, resume or
 * cancel transfers by DataId, and the dispatcher's session events come back as
 * TransferringStateChanged events carrying the caller's own state object. InitiateTransferring
 * stores that object in a locked dictionary keyed by DataId. The dispatcher handler looks it up
 * for each event and removes it on a Completed, Cancelled or ErrorCaptured change.
 * ResumeAllTransferrings must be called once to hook the dispatcher event and start dispatching,
 * and Dispose tears both down. Dispatcher failures in the four per-transfer calls are logged and
 * not rethrown.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDispatcher;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    public class MessagingBasedLargeDataTransferService : ILargeDataTransferService
    {
        private readonly ILog _log = LogManager.Logger;
        private readonly SessionDispatcher.IDataTransferSessionDispatcher _sessionDispatcher;
        /// <summary>
        /// Maps each DataId to the opaque state given to InitiateTransferring; all access goes
        /// through AddState, RemoveState and GetState, which lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<DataId, object> _states = new Dictionary<DataId, object>();

        /// <summary>
        /// Set once ResumeAllTransferrings has run and never cleared, so a second call throws
        /// InvalidOperationException.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Set only at the end of Dispose and checked by EnsureNotDisposed at the start of every
        /// public method.
        /// </summary>
        private bool _isDisposed;

        public MessagingBasedLargeDataTransferService(IDataTransferSessionDispatcher sessionDispatcher)
        {
            if (sessionDispatcher == null)
            {
                _log.Error("The session dispatcher is null");
                throw new ArgumentNullException("sessionDispatcher");
            }

            _sessionDispatcher = sessionDispatcher;
        }

        public void Dispose()
        {
            _log.Trace("Disposing the transfer service");

            // A second Dispose therefore throws ObjectDisposedException instead of doing nothing.
            EnsureNotDisposed();

            // The dispatcher is disposed before the handler is detached, and the flag is set last,
            // so if either step throws the service is not marked disposed.
            _sessionDispatcher.Dispose();
            _sessionDispatcher.SessionStateChanged -= SessionDispatcherSessionStateChanged;
            _isDisposed = true;

            _log.Trace("The transfer service has been disposed");
        }

        public void ResumeAllTransferrings()
        {
            _log.Trace("Resuming data transferring from the last saved state");

            EnsureNotDisposed();

            if (_started)
            {
                _log.Error("The data transferring has already been resumed");
                throw new InvalidOperationException("Data transferring has already been resumed");
            }

            // The handler is attached before dispatching resumes so that changes raised during
            // ResumeDispatching already reach this service.
            _sessionDispatcher.SessionStateChanged += SessionDispatcherSessionStateChanged;

            // Sessions resumed here have a stored state only if InitiateTransferring added one in
            // this instance; otherwise their events are only logged as missing state.
            _sessionDispatcher.ResumeDispatching();
            _started = true;

            _log.Trace("The data transferring has been resumed");
        }

        /// <summary>
        /// Registers the caller's state under dataId, then asks the dispatcher to open a session.
        /// An exception from either step is not rethrown: an Error event with 0 percent and the
        /// exception is raised on the calling thread, then the state is removed only if this call
        /// added it. If dataId already had a state, that older state is kept and the new one
        /// appears only in the error event.
        /// </summary>
        public void InitiateTransferring(DataId dataId, string destinationDirectory, string sourceApp, object state, MessageDeliveryVerificationType messageDeliveryVerificationType)
        {
            _log.Trace("Initiating data transferring. {0}", dataId);

            if (dataId == null)
            {
                _log.Error("The data ID is null");
                throw new ArgumentNullException("dataId");
            }

            EnsureNotDisposed();

            var stateAdded = false;

            try
            {
                stateAdded = AddState(dataId, state);
                _sessionDispatcher.InitiateSession(dataId, destinationDirectory, sourceApp, messageDeliveryVerificationType);
            }
            catch (Exception ex)
            {
                // Raised before the entry is removed and with the state passed in, not the one
                // looked up from the dictionary.
                OnTransferringStateChanged(new TransferringStateChangedEventArgs(dataId, state, TransferringStateChangeType.Error, 0, ex));

                if (stateAdded)
                {
                    RemoveState(dataId);
                }

                _log.Warn("An exception is caught while initiating a session: {0}", ex);
            }

            _log.Trace("The data transferring has been initiated");
        }

        /// <summary>
        /// Pause, resume and cancel only forward to the dispatcher; a failure gives the caller
        /// neither an exception nor an event, and a change is reported only if the dispatcher
        /// raises SessionStateChanged.
        /// </summary>
        public void PauseTransferring(DataId dataId)
        {
            _log.Trace("Pausing data transferring. Data ID: {0}", dataId);

            if (dataId == null)
            {
                _log.Error("The data ID is null");
                throw new ArgumentNullException("dataId");
            }

            EnsureNotDisposed();

            try
            {
                _sessionDispatcher.PauseSession(dataId);
            }
            catch (Exception ex)
            {
                _log.Warn("An exception is caught while pausing a session: {0}. No response will be sent...", ex);
            }

            _log.Trace("The data transferring has been paused");
        }

        public void ResumeTransferring(DataId dataId)
        {
            _log.Trace("Resuming data transferring. Data ID: {0}", dataId);

            if (dataId == null)
            {
                _log.Error("The data ID is null");
                throw new ArgumentNullException("dataId");
            }

            EnsureNotDisposed();

            try
            {
                _sessionDispatcher.ResumeSession(dataId);
            }
            catch (Exception ex)
            {
                _log.Warn("An exception is caught while resuming a session: {0}. No response will be sent...", ex);
            }

            _log.Trace("The data transferring has been resumed");
        }

        public void CancelTransferring(DataId dataId)
        {
            _log.Trace("Cancelling data transferring. Data ID: {0}", dataId);

            if (dataId == null)
            {
                _log.Error("The data ID is null");
                throw new ArgumentNullException("dataId");
            }

            EnsureNotDisposed();

            try
            {
                _sessionDispatcher.CancelSession(dataId);
            }
            catch (Exception ex)
            {
                _log.Warn("An exception is caught while cancelling a session: {0}. No response will be sent...", ex);
            }

            _log.Trace("The data transferring has been cancelled");
        }

        /// <summary>
        /// Translates each dispatcher change into the service's change type and re-raises it with
        /// the stored state. Terminal changes remove the entry, so a later event for the same
        /// DataId finds none and is only logged. A missing entry and a stored null both yield null,
        /// so a transfer initiated with a null state raises no events from here.
        /// </summary>
        private void SessionDispatcherSessionStateChanged(object sender, SessionDispatcher.SessionStateChangedEventArgs e)
        {
            _log.Trace("Transferring state changed. {0}; Change Type: {1}", e.DataId, e.ChangeType);

            var state = GetState(e.DataId, e.ChangeType == SessionDispatcher.SessionStateChangeType.Completed ||
                e.ChangeType == SessionDispatcher.SessionStateChangeType.Cancelled ||
                e.ChangeType == SessionDispatcher.SessionStateChangeType.ErrorCaptured);

            if (state != null)
            {
                // Initiated is the fallback for any dispatcher change type not listed below; no
                // case maps to it.
                var changeType = TransferringStateChangeType.Initiated;
                switch (e.ChangeType)
                {
                    case SessionDispatcher.SessionStateChangeType.Cancelled:
                        changeType = TransferringStateChangeType.Cancelled;
                        break;
                    case SessionDispatcher.SessionStateChangeType.Completed:
                        changeType = TransferringStateChangeType.Completed;
                        break;
                    case SessionDispatcher.SessionStateChangeType.Created:
                        changeType = TransferringStateChangeType.Created;
                        break;
                    case SessionDispatcher.SessionStateChangeType.ErrorCaptured:
                        changeType = TransferringStateChangeType.Error;
                        break;
                    case SessionDispatcher.SessionStateChangeType.Paused:
                        changeType = TransferringStateChangeType.Paused;
                        break;
                    case SessionDispatcher.SessionStateChangeType.ProgressChanged:
                        changeType = TransferringStateChangeType.ProgressChanged;
                        break;
                    case SessionDispatcher.SessionStateChangeType.Reserved:
                        changeType = TransferringStateChangeType.Reserved;
                        break;
                    case SessionDispatcher.SessionStateChangeType.Resumed:
                        changeType = TransferringStateChangeType.Resumed;
                        break;
                }
                // Percentage and Exception are passed through from the dispatcher unchanged.
                OnTransferringStateChanged(new TransferringStateChangedEventArgs(e.DataId, state, changeType, e.Percentage, e.Exception));
            }
        }

        /// <summary>
        /// Returns true only when a new entry was stored; an existing entry for the same DataId is
        /// left as is, which tells InitiateTransferring whether it may undo the add.
        /// </summary>
        private bool AddState(DataId dataId, object state)
        {
            var result = false;

            lock (_states)
            {
                if (!_states.ContainsKey(dataId))
                {
                    _states.Add(dataId, state);
                    result = true;
                }
            }

            return result;
        }

        private void RemoveState(DataId dataId)
        {
            lock (_states)
            {
                if (_states.ContainsKey(dataId))
                {
                    _states.Remove(dataId);
                }
                else
                {
                    _log.Warn("The state does not exist for a data ID: {0}", dataId);
                }
            }
        }

        /// <summary>
        /// Reading and, when remove is true, deleting happen under one lock, so no other access to
        /// the dictionary can fall between them. Returns null with a warning when the DataId has no
        /// entry.
        /// </summary>
        private object GetState(DataId dataId, bool remove)
        {
            object state = null;

            lock (_states)
            {
                if (_states.ContainsKey(dataId))
                {
                    state = _states[dataId];

                    if (remove)
                    {
                        _states.Remove(dataId);
                    }
                }
                else
                {
                    _log.Warn("The state does not exist for a {0}", dataId);
                }
            }

            return state;
        }

        /// <summary>
        /// Throws ObjectDisposedException, naming the dispatcher field, once Dispose has completed.
        /// </summary>
        private void EnsureNotDisposed()
        {
            if (_isDisposed)
            {
                _log.Error("The transfer service has already been disposed");
                throw new ObjectDisposedException("_sessionDispatcher");
            }
        }

        /// <summary>
        /// Handlers run synchronously on the raising thread: the dispatcher's for session events,
        /// the caller's for initiation failures.
        /// </summary>
        private void OnTransferringStateChanged(TransferringStateChangedEventArgs e)
        {
            if (TransferringStateChanged != null)
            {
              TransferringStateChanged(this, e);
            }
        }

        public event EventHandler<TransferringStateChangedEventArgs> TransferringStateChanged;
    }
}
