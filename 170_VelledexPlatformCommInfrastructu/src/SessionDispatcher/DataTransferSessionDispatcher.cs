using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDispatcher
{
    /// <summary>
    /// Data transfer session dispatcher.
    /// </summary>
    public class DataTransferSessionDispatcher: IDataTransferSessionDispatcher, IDisposable
    {
        #region Public Events

        /// <summary>
        /// Session state change notification.
        /// </summary>
        public event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Log service.
        /// </summary>
        private readonly ILog _log = LogManager.Logger;

        /// <summary>
        /// Transfer protocol events.
        /// </summary>
        private readonly ITransferProtocolEvents _transferProtocolEvents;

        /// <summary>
        /// Session provider.
        /// </summary>
        private readonly IDataTransferSessionProvider _sessionProvider;
        
        /// <summary>
        /// Session driver factory.
        /// </summary>
        private readonly IDataTransferSessionDriverFactory _sessionDriverFactory;

        /// <summary>
        /// Session drivers (running and supended).
        /// </summary>
        private readonly List<IDataTransferSessionDriver> _sessionDrivers = new List<IDataTransferSessionDriver>();

        /// <summary>
        /// Suspended session drivers.
        /// </summary>
        private readonly List<IDataTransferSessionDriver> _suspendedSessionDrivers = new List<IDataTransferSessionDriver>();

        /// <summary>
        /// Session drivers paused by the user (a subset of the suspended session drivers).
        /// </summary>
        private readonly List<IDataTransferSessionDriver> _userPausedSessionDrivers = new List<IDataTransferSessionDriver>();
        
        /// <summary>
        /// The maximum number of sessions allowed to run concurrently.
        /// </summary>
        private readonly int _allowedSessionsCount;
        
        /// <summary>
        /// Value indicating whether session have been resumed.
        /// </summary>
        private bool _sessionsResumed = false;

        /// <summary>
        /// Value indicating whether the dispatcher is disposed.
        /// </summary>
        private bool _isDisposed = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DataTransferSessionDispatcher class.
        /// </summary>
        /// <param name="settings">
        /// The settings service.
        /// </param>
        /// <param name="transferProtocolEvents">
        /// Transfer protocol events.
        /// </param>
        /// <param name="sessionDriverFactory">
        /// Session driver factory.
        /// </param>
        /// <param name="sessionProvider">
        /// Session provider.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The settings is null or the transfer protocol events is null or the session provider is null or the session driver factory is null.
        /// </exception>
        public DataTransferSessionDispatcher(ISettings settings, ITransferProtocolEvents transferProtocolEvents, IDataTransferSessionProvider sessionProvider, IDataTransferSessionDriverFactory sessionDriverFactory)
        {
            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }

            if (transferProtocolEvents == null)
            {
                _log.Error("The transfer protocol events is null");
                throw new ArgumentNullException("transferProtocolEvents");
            }

            if (sessionProvider == null)
            {
                _log.Error("The session provider is null");
                throw new ArgumentNullException("sessionProvider");
            }

            if (sessionDriverFactory == null)
            {
                _log.Error("The session driver factory is null");
                throw new ArgumentNullException("sessionDriverFactory");
            }

            // Read once at construction, so a change to this setting takes effect only for a new
            // dispatcher.
            _allowedSessionsCount = settings.ReadValue<int>("002C0022-2697-0777-8992-54600EED57BC", "AllowedSessionsCount");

            _transferProtocolEvents = transferProtocolEvents;
            _sessionProvider = sessionProvider;
            _sessionDriverFactory = sessionDriverFactory;

            _transferProtocolEvents.DataDescriptorAvailable += TransferProtocolEventsDataDescriptorAvailable;
            _transferProtocolEvents.DataBlockAvailable += TransferProtocolEventsDataBlockAvailable;
            _transferProtocolEvents.TransferExceptionOccurred += TransferProtocolEventsTransferExceptionOccurred;
        }

        #endregion

        #region public Methods

        /// <summary>
        /// Performs object cleanup.
        /// </summary>
        public void Dispose()
        {
            _log.Trace("Disposing the session dispatcher");

            // A second Dispose call throws ObjectDisposedException rather than doing nothing.
            EnsureNotDisposed();

            // Cleanup holds the same lock as the public methods, so none of them can add a driver
            // while the lists are cleared.
            lock (_sessionDrivers)
            {
                foreach (var driver in _sessionDrivers)
                {
                    DetachHandlers(driver);
                }

                _sessionDrivers.Clear();
                _suspendedSessionDrivers.Clear();
                _userPausedSessionDrivers.Clear();

                // The protocol events source is owned and disposed here, so it cannot be shared
                // with another dispatcher.
                _transferProtocolEvents.Dispose();
                _transferProtocolEvents.DataDescriptorAvailable -= TransferProtocolEventsDataDescriptorAvailable;
                _transferProtocolEvents.DataBlockAvailable -= TransferProtocolEventsDataBlockAvailable;
                _transferProtocolEvents.TransferExceptionOccurred -= TransferProtocolEventsTransferExceptionOccurred;

                _isDisposed = true;
            }

            _log.Trace("The session dispatcher has been disposed");
        }

        #endregion

        #region IDataTransferSessionDispatcher implementation

        /// <summary>
        /// Resumes the session dispatching from the last saved state.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Session dispatching has already been resumed or resuming operation failed.
        /// </exception>
        public void ResumeDispatching()
        {
            _log.Trace("Resuming data transfer sessions dispatching from the last saved state");

            EnsureNotDisposed();

            lock (_sessionDrivers)
            {
                // The stored sessions can be restored only once per dispatcher. A second call
                // throws while holding the lock.
                if (_sessionsResumed)
                {
                    _log.Error("The data transfer sessions dispatching has already been resumed");
                    throw new InvalidOperationException("The data transfer sessions dispatching has already been resumed");
                }

                foreach (var dataId in _sessionProvider.GetSessionIds())
                {
                    _log.Trace("Resuming a session with ID {0}", dataId);

                    // Sessions restored from storage always use negative delivery verification,
                    // whatever type they were first started with.
                    var driver = _sessionDriverFactory.Create(dataId, MessageDeliveryVerificationType.Negative);
                        
                    AttachHandlers(driver);
                    _sessionDrivers.Add(driver);
                }

                // Protocol events are resumed only after every stored session has a driver in the
                // list, so incoming descriptors, blocks and errors are routed to those drivers
                // rather than to null session drivers.
                _transferProtocolEvents.ResumeEvents();

                // Delete all resumed sessions
                var drivers = _sessionDrivers.ToArray();
                foreach (var driver in drivers)
                {
                    // Every restored session is deleted. None of them continue after a restart;
                    // their drivers only exist long enough to handle pending protocol events and
                    // deletion.
                    driver.Delete();
                }

                // Set only after every step above succeeds. If a step throws, the flag stays
                // false, but drivers already added remain in the list.
                _sessionsResumed = true;
            }

            _log.Trace("The data transfer sessions dispatching has been resumed");
        }
        
        /// <summary>
        /// Initates the session.
        /// </summary>
        /// <param name="dataId">
        /// The data identifier.
        /// </param>
        /// <param name="destinationDirectory">
        /// The destination directory.
        /// </param>
        /// <param name="sourceApp">
        /// The source application.
        /// </param>
        /// <param name="messageDeliveryVerificationType">
        /// The message delivery verification type.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the data ID is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown if the data transfer session already exists.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Thrown if the dispatcher is disposed.
        /// </exception>
        public void InitiateSession(DataId dataId, string destinationDirectory, string sourceApp, MessageDeliveryVerificationType messageDeliveryVerificationType)
        {
            _log.Trace("Initiating a session. Data ID: {0}", dataId);

            // Checked before EnsureNotDisposed, so a null ID reports ArgumentNullException even on
            // a disposed dispatcher.
            if (dataId == null)
            {
                _log.Error("The data ID is null");
                throw new ArgumentNullException("dataId");
            }

            EnsureNotDisposed();

            bool suspendSession = false;

            IDataTransferSessionDriver driver;
            lock (_sessionDrivers)
            {
                // The list holds at most one driver per data ID. SingleOrDefault throws if that
                // ever breaks, and the check below keeps it from breaking.
                driver = _sessionDrivers.SingleOrDefault(d => d.DataId.Equals(dataId));
                if (driver != null)
                {
                    _log.Error("The session already exists: {0}", dataId);
                    throw new ArgumentException(string.Format("The session already exists: {0}", dataId), "dataId");
                }
                
                // The driver is created and its handlers attached before it joins the list, so no
                // driver event can be missed.
                driver = _sessionDriverFactory.Create(dataId, messageDeliveryVerificationType);
                AttachHandlers(driver);

                // A limit of zero means no cap. The running count is every driver minus the
                // suspended ones. For example, with a limit of 2 and three drivers of which one is
                // suspended, two are running, so the new driver joins the queue instead of
                // starting.
                if (_allowedSessionsCount != 0 && _sessionDrivers.Except(_suspendedSessionDrivers).Count() == _allowedSessionsCount)
                {
                    _suspendedSessionDrivers.Add(driver);
                    suspendSession = true;
                }

                _sessionDrivers.Add(driver);
            }

            // Runs outside the lock, so the Created notification and any listener code run without
            // the dispatcher lock held. The driver is already in the list, so events it raises can
            // find it.
            driver.Create(destinationDirectory, sourceApp, suspendSession);

            _log.Trace("The session has been initiated");
        }

        /// <summary>
        /// Pauses the session with the specified data ID.
        /// </summary>
        /// <param name="dataId">
        /// The data ID.
        /// </param>
        /// <exception cref="ArgumentException">
        /// No session with the specified data ID exists.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Thrown if the dispatcher is disposed.
        /// </exception>
        public void PauseSession(DataId dataId)
        {
            _log.Trace("Pausing a session. Data ID: {0}", dataId);

            EnsureNotDisposed();

            IDataTransferSessionDriver driver;
            lock (_sessionDrivers)
            {
                driver = _sessionDrivers.SingleOrDefault(d => d.DataId.Equals(dataId));
                if (driver == null)
                {
                    _log.Error("The session does not exist: {0}", dataId);
                    throw new ArgumentException(string.Format("The session does not exist: {0}", dataId), "dataId");
                }

                // The check keeps a driver from appearing twice in the suspended list. A duplicate
                // would need two removals before it counted as running again.
                if (!_suspendedSessionDrivers.Contains(driver))
                {
                    _suspendedSessionDrivers.Add(driver);
                }

                if (!_userPausedSessionDrivers.Contains(driver))
                {
                    _userPausedSessionDrivers.Add(driver);
                }
            }

            // Called outside the lock. The driver is already marked suspended, so a slot freed in
            // the meantime is not given to it by CloseDriver.
            driver.Pause();

            _log.Trace("The session has been paused");
        }

        /// <summary>
        /// Resumes the session with the specified data ID.
        /// </summary>
        /// <param name="dataId">
        /// The data ID.
        /// </param>
        /// <exception cref="ArgumentException">
        /// No session with the specified data ID exists.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Thrown if the dispatcher is disposed.
        /// </exception>
        public void ResumeSession(DataId dataId)
        {
            _log.Trace("Resuming a session. Data ID: {0}", dataId);

            EnsureNotDisposed();

            IDataTransferSessionDriver driver, displacedDriver = null;
            List<IDataTransferSessionDriver> runningDrivers;
            lock (_sessionDrivers)
            {
                driver = _sessionDrivers.SingleOrDefault(d => d.DataId.Equals(dataId));
                if (driver == null)
                {
                    _log.Error("The session does not exist: {0}", dataId);
                    throw new ArgumentException(string.Format("The session does not exist: {0}", dataId), "dataId");
                }

                if (_allowedSessionsCount != 0)
                {
                    // Builds the running set as all drivers minus the suspended ones, kept in the
                    // order they were added.
                    runningDrivers = _sessionDrivers.Except(_suspendedSessionDrivers).ToList();
                    // A driver that is already running needs no slot. Otherwise, when the running
                    // set is full, the earliest-added running driver is moved to the suspended
                    // list to make room. For example, with a limit of 1, running A and suspended
                    // B, resuming B suspends A.
                    if (!runningDrivers.Contains(driver) && runningDrivers.Count == _allowedSessionsCount)
                    {
                        displacedDriver = runningDrivers[0];
                        _suspendedSessionDrivers.Add(displacedDriver);
                    }
                }

                // Remove does nothing when the driver was not suspended, so resuming a running
                // session only calls ResumePaused on it.
                _suspendedSessionDrivers.Remove(driver);
                _userPausedSessionDrivers.Remove(driver);
            }

            // The displaced driver is paused before the target is resumed, so the number of
            // running drivers never goes above the limit. Both calls run outside the lock.
            if (displacedDriver != null)
            {
                displacedDriver.Pause();
            }

            driver.ResumePaused();

            _log.Trace("The session has been resumed");
        }

        /// <summary>
        /// Cancels the session with the specified data ID.
        /// </summary>
        /// <param name="dataId">
        /// The data ID.
        /// </param>
        /// <exception cref="ArgumentException">
        /// No session with the specified data ID exists.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// Thrown if the dispatcher is disposed.
        /// </exception>
        public void CancelSession(DataId dataId)
        {
            _log.Trace("Cancelling a session. Data ID: {0}", dataId);

            EnsureNotDisposed();

            IDataTransferSessionDriver driver;
            lock (_sessionDrivers)
            {
                driver = _sessionDrivers.SingleOrDefault(d => d.DataId.Equals(dataId));
                if (driver == null)
                {
                    _log.Error("The session does not exist: {0}", dataId);
                    throw new ArgumentException(string.Format("The session does not exist: {0}", dataId), "dataId");
                }
            }

            // The driver stays in the lists until it raises Cancelled, Completed or ErrorCaptured,
            // which reach CloseDriver.
            driver.Delete();

            _log.Trace("The session has been cancelled");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Transfer protocol events. Data descriptor available.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void TransferProtocolEventsDataDescriptorAvailable(object sender, DataDescriptorAvailableEventArgs e)
        {
            _log.Trace("Processing a data descriptor asynchronously. Response ID: {0}; Corresponding Request ID: {1}; Data ID: {2}; Data Descriptor: {3}",
                e.ResponseId, e.CorrespondingRequestId, e.DataId, e.Descriptor);

            IDataTransferSessionDriver driver;
            lock (_sessionDrivers)
            {
                driver = _sessionDrivers.SingleOrDefault(d => d.DataId.Equals(e.DataId));
                if (driver == null)
                {
                    _log.Warn("The session does not exist: {0}", e.DataId);
                    // Data for an unknown session goes to a null session driver. That driver is
                    // not added to the list, so each such message gets a fresh one.
                    driver = _sessionDriverFactory.CreateNullSessionDriver(e.DataId);
                }
            }

            // Called outside the lock, so the driver's work and the events it raises do not hold
            // up other sessions' lookups.
            driver.Reserve(e.Descriptor, e.ResponseId, e.CorrespondingRequestId);
            _log.Trace("The data descriptor has been processed asynchronously");
        }

        /// <summary>
        /// Transfer protocol events. Data block available.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void TransferProtocolEventsDataBlockAvailable(object sender, DataBlockAvailableEventArgs e)
        {
            _log.Trace("Processing a data block asynchronously. Response ID: {0}; Corresponding Request ID: {1}; Data ID: {2}; Offset: {3}; Block Length: {4}",
                e.ResponseId, e.CorrespondingRequestId, e.DataId, e.Offset, e.DataBlock.Length);

            IDataTransferSessionDriver driver;
            lock (_sessionDrivers)
            {
                driver = _sessionDrivers.SingleOrDefault(d => d.DataId.Equals(e.DataId));
                if (driver == null)
                {
                    _log.Warn("The session does not exist: {0}", e.DataId);
                    // Same fallback as for descriptors: a block for an unknown session gets a
                    // fresh null session driver that is never stored.
                    driver = _sessionDriverFactory.CreateNullSessionDriver(e.DataId);
                }
            }

            driver.Write(e.Offset, e.DataBlock, e.ResponseId, e.CorrespondingRequestId);
            _log.Trace("The data block has been processed asynchronously");
        }

        /// <summary>
        /// Transfer protocol exception encountered.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void TransferProtocolEventsTransferExceptionOccurred(object sender, TransferExceptionEventArgs e)
        {
            _log.Trace("Getting an exception. Response ID: {0}; Corresponding Request ID: {1}; Data ID: {2}; Exception: {3}",
                e.ResponseId, e.CorrespondingRequestId, e.DataId, e.Exception.Message);

            IDataTransferSessionDriver driver;
            lock (_sessionDrivers)
            {
                driver = _sessionDrivers.SingleOrDefault(d => d.DataId.Equals(e.DataId));
                if (driver == null)
                {
                    _log.Warn("The session does not exist: {0}", e.DataId);
                    // Errors for an unknown session are passed to a fresh null session driver, not
                    // dropped.
                    driver = _sessionDriverFactory.CreateNullSessionDriver(e.DataId);
                }
            }

            driver.Error(e.Exception);
            _log.Trace("The data descriptor has been processed asynchronously");
        }

        /// <summary>
        /// Driver created.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverCreated(object sender, EventArgs e)
        {
            // The cast holds because these handlers are attached only to session drivers in
            // AttachHandlers.
            var driver = (IDataTransferSessionDriver)sender;

            _log.Trace("A session driver is created. Data ID: {0}", driver.DataId);
            OnSessionStateChanged(new SessionStateChangedEventArgs(driver.DataId, SessionStateChangeType.Created, 0.0, null));
        }

        /// <summary>
        /// Driver reserved.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverReserved(object sender, EventArgs e)
        {
            var driver = (IDataTransferSessionDriver)sender;

            // Reservation raises no state change for listeners.
            _log.Trace("A session driver is reserved. Data ID: {0}. No progress report!", driver.DataId);
        }

        /// <summary>
        /// Driver paused.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverPaused(object sender, EventArgs e)
        {
            var driver = (IDataTransferSessionDriver)sender;

            _log.Trace("A session driver is paused. Data ID: {0}", driver.DataId);
            OnSessionStateChanged(new SessionStateChangedEventArgs(driver.DataId, SessionStateChangeType.Paused, 0.0, null));
        }

        /// <summary>
        /// Driver resumed.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverResumed(object sender, EventArgs e)
        {
            var driver = (IDataTransferSessionDriver)sender;

            // Resuming raises no state change for listeners either; progress reports follow once
            // data flows.
            _log.Trace("A session driver is resumed. Data ID: {0}. No progress report!", driver.DataId);
        }

        /// <summary>
        /// Driver cancelled.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverCancelled(object sender, EventArgs e)
        {
            var driver = (IDataTransferSessionDriver)sender;

            _log.Trace("A session driver is cancelled. Data ID: {0}", driver.DataId);
            CloseDriver(driver, new SessionStateChangedEventArgs(driver.DataId, SessionStateChangeType.Cancelled, 0.0, null));
        }

        /// <summary>
        /// Driver completed.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverCompleted(object sender, EventArgs e)
        {
            var driver = (IDataTransferSessionDriver)sender;

            _log.Trace("A session driver is completed. Data ID: {0}", driver.DataId);
            // Completion always reports 100 percent. Cancelled, paused and error notifications
            // report zero.
            CloseDriver(driver, new SessionStateChangedEventArgs(driver.DataId, SessionStateChangeType.Completed, 100.0, null));
        }

        /// <summary>
        /// Driver progress reported.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverProgressReported(object sender, ProgressReportedEventArgs e)
        {
            var driver = (IDataTransferSessionDriver)sender;

            _log.Trace("Session driver progress is reported. Data ID: {0}", driver.DataId);
            OnSessionStateChanged(new SessionStateChangedEventArgs(driver.DataId, SessionStateChangeType.ProgressChanged, e.ProgressPercentage, null));
        }

        /// <summary>
        /// Driver error captured.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void DriverErrorCaptured(object sender, ErrorCapturedEventArgs e)
        {
            var driver = (IDataTransferSessionDriver)sender;

            _log.Trace("Session driver error is captured. Data ID: {0}", driver.DataId);
            CloseDriver(driver, new SessionStateChangedEventArgs(driver.DataId, SessionStateChangeType.ErrorCaptured, 0.0, e.Exception));
        }

        /// <summary>
        /// Attaches session driver event handlers.
        /// </summary>
        /// <param name="driver">
        /// Session driver.
        /// </param>
        private void AttachHandlers(IDataTransferSessionDriver driver)
        {
            // Every handler added here must be removed in DetachHandlers with the same list, or
            // closed drivers would keep the dispatcher reachable.
            driver.Created += DriverCreated;
            driver.Reserved += DriverReserved;
            driver.Paused += DriverPaused;
            driver.Resumed += DriverResumed;
            driver.Cancelled += DriverCancelled;
            driver.Completed += DriverCompleted;
            driver.ProgressReported += DriverProgressReported;
            driver.ErrorCaptured += DriverErrorCaptured;
        }

        /// <summary>
        /// Detaches session driver event handlers.
        /// </summary>
        /// <param name="driver">
        /// Session driver.
        /// </param>
        private void DetachHandlers(IDataTransferSessionDriver driver)
        {
            driver.Created -= DriverCreated;
            driver.Reserved -= DriverReserved;
            driver.Paused -= DriverPaused;
            driver.Resumed -= DriverResumed;
            driver.Cancelled -= DriverCancelled;
            driver.Completed -= DriverCompleted;
            driver.ProgressReported -= DriverProgressReported;
            driver.ErrorCaptured -= DriverErrorCaptured;
        }

        /// <summary>
        /// Ensures the dispatcher is not disposed. Throws otherwise.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// Thrown if the dispatcher is disposed.
        /// </exception>
        private void EnsureNotDisposed()
        {
            if (_isDisposed)
            {
                _log.Error("The session dispatcher has already been disposed");
                // Every public operation calls this first, so all of them throw the same exception
                // after disposal.
                throw new ObjectDisposedException("_messagingEvents");
            }
        }

        /// <summary>
		/// Close driver.
		/// </summary>
		/// <param name="driver">
		/// Session driver.
		/// </param>
		/// <param name="e">
		/// The event arguments.
		/// </param>
		private void CloseDriver(IDataTransferSessionDriver driver, SessionStateChangedEventArgs e)
		{
            // Handlers are detached first, so no further events from this driver, including any
            // raised by Delete below, reach the dispatcher.
            DetachHandlers(driver);

            IDataTransferSessionDriver nextDriver = null;
            lock (_sessionDrivers)
            {
                _sessionDrivers.Remove(driver);

                _suspendedSessionDrivers.Remove(driver);
                _userPausedSessionDrivers.Remove(driver);
                // Promotes the oldest queued driver once the running count drops below the limit.
                // With a limit of zero the test is never true, so suspended drivers are never
                // resumed automatically and must be resumed through ResumeSession.
                var queuedDriver = _suspendedSessionDrivers.FirstOrDefault(d => !_userPausedSessionDrivers.Contains(d));
                if (queuedDriver != null && _sessionDrivers.Except(_suspendedSessionDrivers).Count() < _allowedSessionsCount)
                {
                    // The earliest queued driver not paused by the user is chosen, so queued
                    // sessions start in the order they were suspended.
                    nextDriver = queuedDriver;
                    _suspendedSessionDrivers.Remove(queuedDriver);
                }
            }

			if (e.ChangeType == SessionStateChangeType.ErrorCaptured)
			{
				// Only a driver that reported an error is deleted here. Cancelled and completed
				// drivers are only removed from the lists.
				driver.Delete();
			}

		    // Listeners hear about the closed session before the next queued session is resumed.
		    OnSessionStateChanged(e);

            if (nextDriver != null)
            {
                // Called outside the lock, so the resumed driver's events can take the lock
                // without blocking on this method.
                nextDriver.ResumePaused();
            }
		}

        /// <summary>
        /// Raise the session state changed event.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void OnSessionStateChanged(SessionStateChangedEventArgs e)
        {
            // Raising with no subscribers would throw a NullReferenceException, hence the check.
            if (SessionStateChanged != null)
            {
                SessionStateChanged(this, e);
            }
        }

        #endregion
    }
}
