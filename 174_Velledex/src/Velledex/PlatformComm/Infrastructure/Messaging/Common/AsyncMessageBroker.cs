/*
 * Delivers messages addressed to applications on the current platform by storing them and pushing
 * each one to a callback registered for its destination application. Send stamps a status on the
 * message, inserts it into storage and hands it to the delivery tracker. Storage change events and
 * new registrations set an auto-reset event, which wakes a thread-pool wait that scans storage for
 * undelivered local messages. Each match goes into a shared in-progress list and is reported on
 * its own background thread. A normal return deletes the message and marks it delivered, while an
 * exception frees it for a later scan; delivery-result callbacks go straight to the tracker, which
 * this broker disposes along with itself.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
	/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageBroker/Class'/>
	public sealed class AsyncMessageBroker : CompositeResource, IMessageBrokerService
	{
		#region Private fields
		private readonly ILog _log = LogManager.Logger;

		private readonly IMessageStorage _messageStorage;
		private readonly IMessageDeliveryTracker _messageDeliveryTracker;
		private readonly string _currentPlatform;
		/// <summary>
		/// Receive callbacks keyed by destination application id; registering the same id again
		/// replaces the earlier callback rather than adding a second one.
		/// </summary>
		private readonly Dictionary<string, MessageReceivedDelegate> _registeredCallbacks = new Dictionary<string, MessageReceivedDelegate>();
		/// <summary>
		/// Ids of messages already handed to a callback thread; the scan skips them so a message is
		/// not reported twice while its callback is still running. An id leaves the list on a
		/// callback exception or when storage reports the message deleted.
		/// </summary>
		private readonly List<string> _messagesBeingReported = new List<string>();
		/// <summary>
		/// Auto-reset signal that wakes ServeRegisteredCallbacks; it is set on storage inserts,
		/// status updates and new registrations, and once more during disposal.
		/// </summary>
		private AutoResetEvent _messagesChangedEvent = new AutoResetEvent(false);
		public bool SpawnedThreadExited { get; set; }
		#endregion

		#region Constructor
		public AsyncMessageBroker(
			IMessageStorage messageStorage,
			IMessageDeliveryTracker messageDeliveryTracker,
			string currentPlatform)
			: base(messageStorage)
		{
			if (messageStorage == null)
			{
				_log.Error("The message storage is null");
				throw new ArgumentNullException("messageStorage");
			}
			if (messageDeliveryTracker == null)
			{
				_log.Error("The message delivery tracker is null");
				throw new ArgumentNullException("messageDeliveryTracker");
			}
			if (currentPlatform == null)
			{
				_log.Error("The current platform is null");
				throw new ArgumentNullException("currentPlatform");
			}
			_messageStorage = messageStorage;
			_messageDeliveryTracker = messageDeliveryTracker;
			_currentPlatform = currentPlatform;
			_messageStorage.MessagesInserted += MessageStorageMessagesInserted;
			_messageStorage.MessagesStatusUpdated += MessageStorageMessagesStatusUpdated;
			_messageStorage.MessagesDeleted += MessageStorageMessagesDeleted;
			// With an infinite timeout and executeOnlyOnce set to false, ServeRegisteredCallbacks
			// runs on a pool thread each time the event is set, always with timedOut false.
			ThreadPool.RegisterWaitForSingleObject(_messagesChangedEvent, ServeRegisteredCallbacks, null, Timeout.Infinite, false);
			base.Sync.FinishInitialization();
		}
		#endregion

		#region IMessageBroker implementation

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageBroker/Method[@name="Send"]/docs/*' />
		public void Send(IMessage message)
		{
			_log.Trace("Sending a message (actually, putting it into the storage)");
			if (message == null)
			{
				_log.Error("The message is null");
				throw new ArgumentNullException("message");
			}
			// A message for this platform is marked Undelivered, the status the scan in
			// ServeRegisteredCallbacksOnce looks for; a message for any other server gets Unsent
			// and is not picked up by that scan.
			if (message.Header.DestinationAddress.Server.Cmp(_currentPlatform))
			{
				message.Header.Status = MessageStatus.Undelivered;
			}
			else
			{
				message.Header.Status = MessageStatus.Unsent;
			}
			// The id must exist before the insert, since storage lookups, the tracker map and the
			// in-progress list all key on it.
			message.Header.EnsureIdExist();
			_messageStorage.Insert(message, true);
			// The tracker throws if a message with this id is already being tracked, after the
			// message is already in storage.
			_messageDeliveryTracker.StartTracking(message);
			_log.Trace("{0}: Message {1} has been sent (actually, has been put into the storage)", _currentPlatform, message);
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageBroker/Method[@name="RegisterForMessageReceiving"]/docs/*' />
		public void RegisterForMessageReceiving(string appId, MessageReceivedDelegate callback)
		{
			_log.Trace("Registering an app id for message receiving: {0}", appId);
			if (string.IsNullOrEmpty(appId))
			{
				_log.Error("The app id is empty");
				throw new ArgumentException("The app id is empty", "appId");
			}
			if (callback == null)
			{
				_log.Error("The callback is null");
				throw new ArgumentNullException("callback");
			}
			Sync.ExecuteEnsuringNotDisposed(() =>
				{
					if (_registeredCallbacks.ContainsKey(appId))
					{
						_registeredCallbacks[appId] = callback;
					}
					else
					{
						_registeredCallbacks.Add(appId, callback);
					}
					// Setting the event here makes messages already waiting in storage for this
					// app id get served without waiting for the next storage change.
					_messagesChangedEvent.Set();
				});
			_log.Trace("The app id has been registered for message receiving");
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageBroker/Method[@name="UnregisterForMessageReceiving"]/docs/*' />
		public void UnregisterForMessageReceiving(string appId)
		{
			_log.Trace("Unregistering an app id from message receiving: {0}", appId);
			if (string.IsNullOrEmpty(appId))
			{
				_log.Error("The app id is empty");
				throw new ArgumentException("The app id is empty", "appId");
			}
			Sync.ExecuteEnsuringNotDisposed(() =>
				{
					if (!_registeredCallbacks.ContainsKey(appId))
					{
						_log.Error("The app id is not registered for message receiving");
						throw new ArgumentException("The app id is not registered for message receiving", "appId");
					}
					_registeredCallbacks.Remove(appId);
				});
			_log.Trace("The app id has been unregistered from message receiving");
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageBroker/Method[@name="RegisterForMessageDelivering"]/docs/*' />
		public void RegisterForMessageDelivering(string appId, MessageDeliveredDelegate callback)
		{
			_log.Trace("Registering an app id for message delivering: {0}", appId);
			if (string.IsNullOrEmpty(appId))
			{
				_log.Error("The app id is empty");
				throw new ArgumentException("The app id is empty", "appId");
			}
			if (callback == null)
			{
				_log.Error("The callback is null");
				throw new ArgumentNullException("callback");
			}
			// Delivery-result callbacks are kept only by the tracker; the broker holds no copy of
			// them.
			_messageDeliveryTracker.RegisterCallback(appId, callback);
			_log.Trace("The app id has been registered for message delivering");
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageBroker/Method[@name="UnregisterForMessageDelivering"]/docs/*' />
		public void UnregisterForMessageDelivering(string appId)
		{
			_log.Trace("Unregistering an app id from message delivering: {0}", appId);
			if (string.IsNullOrEmpty(appId))
			{
				_log.Error("The app id is empty");
				throw new ArgumentException("The app id is empty", "appId");
			}
			_messageDeliveryTracker.UnregisterCallback(appId);
			_log.Trace("The app id has been unregistered from message delivering");
		}
		#endregion

		#region CompositeResource
		protected override void HandleDisposing()
		{
			// Prepare to dispose owned resources
			_messageStorage.MessagesInserted -= MessageStorageMessagesInserted;
			_messageStorage.MessagesStatusUpdated -= MessageStorageMessagesStatusUpdated;
			_messageStorage.MessagesDeleted -= MessageStorageMessagesDeleted;
			// The broker owns the tracker, so disposing it here also stops the tracker's polling
			// timer.
			_messageDeliveryTracker.Dispose();

			// Release waiter threads, if any
			_messagesChangedEvent.Set(); 

			// Prepare to dispose self
			_messagesChangedEvent.Dispose();
			// From here on the field is null, which is why the storage event handlers check
			// IsDisposed before setting the event.
			_messagesChangedEvent = null;

			// Dispose itself
			base.HandleDisposing();
			_log.Trace("The message broker of '{0}' has been disposed", _currentPlatform);
		}
		#endregion

		#region Private methods

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void ServeRegisteredCallbacks(object state, bool timedOut)
		{
			try
			{
				// Keeps scanning while the last pass handed out at least one message, pausing 1 ms
				// between passes, and stops on the first pass that finds none. An exception ends
				// the loop and is only logged; the next signal starts a new loop.
				while (ServeRegisteredCallbacksOnce())
				{
					Thread.Sleep(1);
				}
			}
			catch (Exception e)
			{
				_log.Error("Clients callbacks error {0}", e);
			}
		}

		private bool ServeRegisteredCallbacksOnce()
		{
			// Returns true when at least one message was handed to a callback during this pass
			// over all registered app ids.
			return Sync.ExecuteEnsuringNotDisposed(() =>
				{
					var messageFound = false;
					foreach (var kvp in _registeredCallbacks)
					{
						// Picks ids of headers addressed to this platform and this app id that are
						// still Undelivered and not in progress. Example: if ids A and B match and
						// A's callback is still running, only B is fetched.
						List<string> messagesToBeDelivered =
							(from h in _messageStorage.GetHeaders()
							where
								h.DestinationAddress.Server.Cmp(_currentPlatform) &&
								h.DestinationAddress.Application.Cmp(kvp.Key) &&
								(h.Status == MessageStatus.Undelivered) &&
								(!_messagesBeingReported.Contains(h.Id))
							select h.Id).ToList();
						IEnumerable<IMessage> messages = _messageStorage.GetMessages(messagesToBeDelivered);
						foreach (var msg in messages)
						{
							// Null entries returned by storage are skipped; only a non-null
							// message counts as found and enters the in-progress list before its
							// thread starts.
							if (msg != null)
							{
								messageFound = true;
								_messagesBeingReported.Add(msg.Header.Id);
							}
							if (msg != null)
							{
								MakeCallbackAsync(kvp.Value, msg);
							}
						}
					}
					return messageFound;
				});
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void MakeCallbackAsync(MessageReceivedDelegate callback, IMessage msg)
		{
			// Have to make a copy of the app ID in the closure, because the closure executes in another thread
			string callbackAppId = msg.Header.DestinationAddress.Application;
			string threadName = string.Format("MSG RCVD CLBK for APP ID: '{0}'", callbackAppId);

			new Thread(
				() =>
					{
						Boolean isFailure;
						_log.Trace("{0}: Making a callback for message {1}", _currentPlatform, msg);
						isFailure = false;
						try
						{
							// Each message gets its own background thread, so a slow or blocking
							// callback holds up only its own message.
							callback(msg);
							// This flag is set only when the callback returns without throwing;
							// that case deletes the message and marks it delivered below.
							isFailure = true;
						}
						catch (Exception e)
						{
							// The delivery failure itself (exception in callback) is not an exception _here_
							_log.Warn(
								"An exception is caught while reporting a message via a callback: {0}. App ID: {1}. Message ID: {2}. Suppressing the exception...",
								e,
								callbackAppId,
								msg.Header.Id);
							// Dropping the id from the in-progress list lets a later scan pick the
							// message up again, since its stored status is not changed here.
							Sync.ExecuteSynchronized(() =>
								{
									// Second synchro-call happens after disposal
									if (IsDisposed)
									{
										return;
									}
									_messagesBeingReported.Remove(msg.Header.Id);
								});
						}
						if (isFailure)
						{
							// If storage raises MessagesDeleted for this delete, that handler also
							// removes the id from the in-progress list.
							_messageStorage.Delete(msg.Header.Id, true);
							// This ensures that messages from delivery tracker are not being delivered futher on
							_messageDeliveryTracker.MarkAsDelivered(msg.Header.Id);
						}
						_log.Trace("{0}: MADE a callback for message {1}", _currentPlatform, msg);
					})
			{
				IsBackground = true,
				Name = threadName
			}.Start();
		}
		#endregion

		#region Event handlers
		private void MessageStorageMessagesInserted(object sender, MessageIdsEventArgs e)
		{
			Sync.ExecuteSynchronized(() =>
				{
					// Second synchro-call happens after disposal
					if (IsDisposed)
					{
						return;
					}
					// Any insert or status change wakes the scan; the affected ids themselves are
					// not used.
					_messagesChangedEvent.Set();
				});
		}

		private void MessageStorageMessagesStatusUpdated(object sender, MessageIdsEventArgs e)
		{
			Sync.ExecuteSynchronized(() =>
				{
					// Second synchro-call happens after disposal
					if (IsDisposed)
					{
						return;
					}
					_messagesChangedEvent.Set();
				});
		}

		private void MessageStorageMessagesDeleted(object sender, MessageIdsEventArgs e)
		{
			Sync.ExecuteSynchronized(
				() =>
					{
						// Second synchro-call happens after disposal
						if (IsDisposed)
						{
							return;
						}
						// Deleted ids leave the in-progress list, so it does not keep ids of
						// messages that storage no longer holds.
						e.MessageIds.ToList().ForEach(id => _messagesBeingReported.Remove(id));
					});
		}
		#endregion
	}
}
